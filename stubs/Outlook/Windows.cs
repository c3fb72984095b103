// Stands in for Outlook's application object and windows: explorers with their menu bar, inspectors, and their events.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Ribbon;

namespace OutlookStandIn
{
    public class OutlookApp : Application, LanguageSettings
    {
        public readonly Session S;
        public readonly ExplorerList ExplorerList = new ExplorerList();
        public readonly InspectorList InspectorList = new InspectorList();
        public Win Active;

        public OutlookApp(Session s) { S = s; s.App = this; }

        public Explorer ActiveExplorer() { return Active; }
        public Explorers Explorers { get { return ExplorerList; } }
        public Inspectors Inspectors { get { return InspectorList; } }
        public LanguageSettings LanguageSettings { get { return this; } }
        int LanguageSettings.this[MsoAppLanguageID Id] { get { return 1033; } }
        public NameSpace Session { get { return S; } }

        public object CreateItem(OlItemType ItemType)
        {
            if (ItemType == OlItemType.olMailItem) return new Mail(S);
            if (ItemType == OlItemType.olAppointmentItem) return new Appointment(S);
            throw new COMException("Cannot create an item of type " + ItemType);
        }

        public Win OpenExplorer()
        {
            var w = new Win(this);
            ExplorerList.L.Add(w);
            Active = w;
            Program.Say("explorer opened on " + w.CurrentFolder.FolderPath);
            ExplorerList.Raise(w);
            return w;
        }

        public Inspector InspectorFor(Appointment item)
        {
            return InspectorList.L.FirstOrDefault(i => i.CurrentItem == item) ?? new Insp(item);
        }
    }

    public class ExplorerList : Explorers
    {
        public readonly List<Win> L = new List<Win>();
        public int Count { get { return L.Count; } }
        public Explorer this[object Index] { get { return L[(int)Index - 1]; } }
        public event ExplorersEvents_NewExplorerEventHandler NewExplorer;

        public void Raise(Win w) { Program.Event("Explorers.NewExplorer"); NewExplorer?.Invoke(w); }
    }

    public class InspectorList : Inspectors
    {
        public readonly List<Insp> L = new List<Insp>();
        public event InspectorsEvents_NewInspectorEventHandler NewInspector;

        public void Raise(Insp i) { Program.Event("Inspectors.NewInspector"); NewInspector?.Invoke(i); }
    }

    public class Win : Explorer, CommandBars
    {
        private readonly OutlookApp app;
        public readonly Bar MenuBar = new Bar();

        public Win(OutlookApp app)
        {
            this.app = app;
            CurrentFolder = app.S.Calendar;
            foreach (var caption in new[] { "&File", "&Edit", "&View", "&Go", "&Tools", "&Actions", "&Help" })
                ((Ctl)MenuBar.Controls.Add(MsoControlType.msoControlPopup)).Caption = caption;
        }

        public MAPIFolder CurrentFolder { get; private set; }
        public CommandBars CommandBars { get { return this; } }
        public CommandBar ActiveMenuBar { get { return MenuBar; } }
        public NameSpace Session { get { return app.S; } }
        public void Activate() { app.Active = this; }
        public event ExplorerEvents_10_BeforeFolderSwitchEventHandler BeforeFolderSwitch;
        public event ExplorerEvents_10_BeforeItemPasteEventHandler BeforeItemPaste;

        public bool SwitchTo(MAPIFolder folder)
        {
            var cancel = false;
            Program.Event("Explorer.BeforeFolderSwitch (" + folder.FolderPath + ")");
            BeforeFolderSwitch?.Invoke(folder, ref cancel);
            if (!cancel) CurrentFolder = folder;
            return !cancel;
        }

        public bool Paste(object clipboard, MAPIFolder target)
        {
            var cancel = false;
            Program.Event("Explorer.BeforeItemPaste (" + target.FolderPath + ")");
            BeforeItemPaste?.Invoke(ref clipboard, target, ref cancel);
            return !cancel;
        }
    }

    public class Sel : Selection
    {
        public readonly List<object> L;
        public Sel(IEnumerable<object> items) { L = items.ToList(); }
        public int Count { get { return L.Count; } }
        public object this[object Index] { get { return L[(int)Index - 1]; } }
    }

    public class Insp : Inspector
    {
        public Insp(object item) { CurrentItem = item; }

        public object CurrentItem { get; }
        public readonly List<RibbonBase> Ribbons = new List<RibbonBase>();
        public event InspectorEvents_10_ActivateEventHandler Activate;
        public event InspectorEvents_10_DeactivateEventHandler Deactivate;
        public event InspectorEvents_CloseEventHandler Close;

        public void RaiseActivate() { Program.Event("Inspector.Activate"); Activate?.Invoke(); }
        public void RaiseDeactivate() { Program.Event("Inspector.Deactivate"); Deactivate?.Invoke(); }
        public void RaiseClose() { Program.Event("Inspector.Close"); Close?.Invoke(); }
    }

    public class Ctl : CommandBarControl
    {
        public string Caption { get; set; }
        public string Tag { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public virtual IEnumerable<Ctl> Children { get { return Enumerable.Empty<Ctl>(); } }
        public string Text { get { return (Caption ?? "").Replace("&", ""); } }
    }

    public class Popup : Ctl, CommandBarPopup
    {
        public readonly Ctls Items = new Ctls();
        public CommandBarControls Controls { get { return Items; } }
        public override IEnumerable<Ctl> Children { get { return Items.L; } }
    }

    public class Btn : Ctl, CommandBarButton
    {
        public stdole.IPictureDisp Picture { get; set; }
        public stdole.IPictureDisp Mask { get; set; }
        public event _CommandBarButtonEvents_ClickEventHandler Click;

        public void PerformClick() { var cancel = false; Program.Event("CommandBarButton.Click " + Text); Click?.Invoke(this, ref cancel); }
    }

    public class Ctls : CommandBarControls
    {
        public readonly List<Ctl> L = new List<Ctl>();
        public int Count { get { return L.Count; } }
        public IEnumerator GetEnumerator() { return L.GetEnumerator(); }

        /// <summary>Type popup or button (the default); Before is the 1-based position to insert at.</summary>
        public CommandBarControl Add(object Type = null, object Id = null, object Parameter = null, object Before = null, object Temporary = null)
        {
            Ctl c = Type is MsoControlType && (MsoControlType)Type == MsoControlType.msoControlPopup ? (Ctl)new Popup() : new Btn();
            if (Before is int && (int)Before >= 1 && (int)Before <= L.Count) L.Insert((int)Before - 1, c); else L.Add(c);
            return c;
        }
    }

    public class Bar : CommandBar
    {
        public readonly Ctls Items = new Ctls();
        public CommandBarControls Controls { get { return Items; } }

        public IEnumerable<Ctl> All(IEnumerable<Ctl> controls, bool recursive)
        {
            foreach (var c in controls)
            {
                yield return c;
                if (recursive) foreach (var child in All(c.Children, true)) yield return child;
            }
        }

        public CommandBarControl FindControl(object Type, object Id, object Tag, object Visible, object Recursive)
        {
            return All(Items.L, Recursive is bool && (bool)Recursive).FirstOrDefault(c =>
                (!(Type is MsoControlType) || ((MsoControlType)Type == MsoControlType.msoControlPopup) == (c is Popup))
                && (!(Tag is string) || (string)Tag == c.Tag)
                && (!(Visible is bool) || !(bool)Visible || c.Visible));
        }
    }
}
