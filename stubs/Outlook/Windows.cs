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
        public readonly Session Mailbox;
        public readonly ExplorerList ExplorerList = new ExplorerList();
        public readonly InspectorList InspectorList = new InspectorList();
        public ExplorerWindow Active;

        public OutlookApp(Session s) { Mailbox = s; s.App = this; }

        public Explorer ActiveExplorer() { return Active; }
        public Explorers Explorers { get { return ExplorerList; } }
        public Inspectors Inspectors { get { return InspectorList; } }
        public LanguageSettings LanguageSettings { get { return this; } }
        /// <summary>
        /// Every language setting reads as 1033 in this stub, whereas Outlook reports the language
        /// set for the setting asked about.
        /// </summary>
        int LanguageSettings.this[MsoAppLanguageID Id] { get { return 1033; } }
        public NameSpace Session { get { return Mailbox; } }

        public object CreateItem(OlItemType ItemType)
        {
            if (ItemType == OlItemType.olMailItem) return new Mail(Mailbox);
            if (ItemType == OlItemType.olAppointmentItem) return new Appointment(Mailbox);
            // Only mail and appointment items can be created in this stub, whereas Outlook also
            // creates contacts, tasks, notes, posts and other item types.
            throw new COMException("Cannot create an item of type " + ItemType);
        }

        public ExplorerWindow OpenExplorer()
        {
            var w = new ExplorerWindow(this);
            ExplorerList.All.Add(w);
            Active = w;
            Program.Say("explorer opened on " + w.CurrentFolder.FolderPath);
            ExplorerList.Raise(w);
            return w;
        }

        public Inspector InspectorFor(Appointment item)
        {
            return InspectorList.All.FirstOrDefault(i => i.CurrentItem == item) ?? new InspectorWindow(item);
        }
    }

    public class ExplorerList : Explorers
    {
        public readonly List<ExplorerWindow> All = new List<ExplorerWindow>();
        public int Count { get { return All.Count; } }
        public Explorer this[object Index] { get { return All[(int)Index - 1]; } }
        public event ExplorersEvents_NewExplorerEventHandler NewExplorer;

        public void Raise(ExplorerWindow w) { Program.Event("Explorers.NewExplorer"); NewExplorer?.Invoke(w); }
    }

    public class InspectorList : Inspectors
    {
        public readonly List<InspectorWindow> All = new List<InspectorWindow>();
        public event InspectorsEvents_NewInspectorEventHandler NewInspector;

        public void Raise(InspectorWindow i) { Program.Event("Inspectors.NewInspector"); NewInspector?.Invoke(i); }
    }

    public class ExplorerWindow : Explorer, CommandBars
    {
        private readonly OutlookApp app;
        public readonly Bar MenuBar = new Bar();

        public ExplorerWindow(OutlookApp app)
        {
            this.app = app;
            // A new explorer here always shows the Calendar, whereas Outlook opens on its
            // configured start folder.
            CurrentFolder = app.Mailbox.Calendar;
            foreach (var caption in new[] { "&File", "&Edit", "&View", "&Go", "&Tools", "&Actions", "&Help" })
                ((BarControl)MenuBar.Controls.Add(MsoControlType.msoControlPopup)).Caption = caption;
        }

        public MAPIFolder CurrentFolder { get; private set; }
        public CommandBars CommandBars { get { return this; } }
        public CommandBar ActiveMenuBar { get { return MenuBar; } }
        public NameSpace Session { get { return app.Mailbox; } }
        /// <summary>
        /// Only the active explorer changes here, whereas Outlook's Activate also brings the window
        /// to the front and raises the explorer's Activate event.
        /// </summary>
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

    public class ItemSelection : Selection
    {
        public readonly List<object> All;
        public ItemSelection(IEnumerable<object> items) { All = items.ToList(); }
        public int Count { get { return All.Count; } }
        public object this[object Index] { get { return All[(int)Index - 1]; } }
    }

    public class InspectorWindow : Inspector
    {
        public InspectorWindow(object item) { CurrentItem = item; }

        public object CurrentItem { get; }
        public readonly List<RibbonBase> Ribbons = new List<RibbonBase>();
        public event InspectorEvents_10_ActivateEventHandler Activate;
        public event InspectorEvents_10_DeactivateEventHandler Deactivate;
        public event InspectorEvents_CloseEventHandler Close;

        public void RaiseActivate() { Program.Event("Inspector.Activate"); Activate?.Invoke(); }
        public void RaiseDeactivate() { Program.Event("Inspector.Deactivate"); Deactivate?.Invoke(); }
        public void RaiseClose() { Program.Event("Inspector.Close"); Close?.Invoke(); }
    }

    public class BarControl : CommandBarControl
    {
        public string Caption { get; set; }
        public string Tag { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public virtual IEnumerable<BarControl> Children { get { return Enumerable.Empty<BarControl>(); } }
        public string Text { get { return (Caption ?? "").Replace("&", ""); } }
    }

    public class Popup : BarControl, CommandBarPopup
    {
        public readonly BarControls Items = new BarControls();
        public CommandBarControls Controls { get { return Items; } }
        public override IEnumerable<BarControl> Children { get { return Items.All; } }
    }

    public class BarButton : BarControl, CommandBarButton
    {
        public stdole.IPictureDisp Picture { get; set; }
        public stdole.IPictureDisp Mask { get; set; }
        public event _CommandBarButtonEvents_ClickEventHandler Click;

        public void PerformClick() { var cancel = false; Program.Event("CommandBarButton.Click " + Text); Click?.Invoke(this, ref cancel); }
    }

    public class BarControls : CommandBarControls
    {
        public readonly List<BarControl> All = new List<BarControl>();
        public int Count { get { return All.Count; } }
        public IEnumerator GetEnumerator() { return All.GetEnumerator(); }

        /// <summary>Type popup or button (the default); Before is the 1-based position to insert at.</summary>
        public CommandBarControl Add(object Type = null, object Id = null, object Parameter = null, object Before = null, object Temporary = null)
        {
            // Id, Parameter and Temporary are ignored here, and every type but a popup gives a
            // button, whereas Office builds edit, combo box and other control types and uses Id to
            // add a built-in control.
            BarControl c = Type is MsoControlType && (MsoControlType)Type == MsoControlType.msoControlPopup ? (BarControl)new Popup() : new BarButton();
            if (Before is int && (int)Before >= 1 && (int)Before <= All.Count) All.Insert((int)Before - 1, c); else All.Add(c);
            return c;
        }
    }

    public class Bar : CommandBar
    {
        public readonly BarControls Items = new BarControls();
        public CommandBarControls Controls { get { return Items; } }

        public IEnumerable<BarControl> All(IEnumerable<BarControl> controls, bool recursive)
        {
            foreach (var c in controls)
            {
                yield return c;
                if (recursive) foreach (var child in All(c.Children, true)) yield return child;
            }
        }

        public CommandBarControl FindControl(object Type, object Id, object Tag, object Visible, object Recursive)
        {
            // Id is ignored, and Type only tells popups from other controls in this stub, whereas
            // Office's FindControl matches the exact control type and the control ID.
            return All(Items.All, Recursive is bool && (bool)Recursive).FirstOrDefault(c =>
                (!(Type is MsoControlType) || ((MsoControlType)Type == MsoControlType.msoControlPopup) == (c is Popup))
                && (!(Tag is string) || (string)Tag == c.Tag)
                && (!(Visible is bool) || !(bool)Visible || c.Visible));
        }
    }
}
