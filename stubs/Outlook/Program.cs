// Stands in for Outlook itself: starts the add-in as Outlook and the VSTO runtime do, then acts on typed commands as a person using Outlook would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Outlook;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using QuabeLio;

namespace OutlookStandIn
{
    public static class Program
    {
        private const string Help = "commands: menu | click <caption or tag> | new|receive|import <subject>|<yyyy-MM-dd HH:mm>|<end>|<location> | change <n> <field>=<value> | delete <n> | copy <n> | paste"
            + " | calendar | folder <path> | open <n> | ribbon | press <label> | menuopen <menu> | choose <menu>|<item> | invite <name> | save | send | close | sent | open-explorer | dialogs | dismiss [button] | type <text> | quit";

        private static OutlookApp app;
        private static IEntryPoint addIn;
        private static Control ui;
        private static ItemSelection clipboard;
        private static WaitHandle pending;
        private static bool quitting;
        private static readonly HashSet<Form> announced = new HashSet<Form>();

        public static OutlookApp App { get { return app; } }

        public static void Say(string text) { Console.WriteLine(text); }
        public static void Event(string text) { Console.WriteLine("  event: " + text); }

        [STAThread]
        public static void Main(string[] args)
        {
            // VSTO runs an add-in in its own AppDomain whose configuration file is <assembly>.config; so does this host
            // (setting APP_CONFIG_FILE afterwards has no effect under Mono).
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            if (AppDomain.CurrentDomain.FriendlyName != "WelreDor")
            {
                var setup = new AppDomainSetup { ApplicationBase = dir, ConfigurationFile = Path.Combine(dir, "WelreDor.dll.config") };
                AppDomain.CreateDomain("WelreDor", null, setup).ExecuteAssembly(typeof(Program).Assembly.Location, args);
                return;
            }

            Open(Path.Combine(dir, "mailbox.txt"));
            ui = new Control();
            ui.CreateControl();
            var watch = new System.Windows.Forms.Timer { Interval = 200 };
            watch.Tick += delegate { Announce(); if (quitting) ExitThread(); };
            watch.Start();
            var headless = args.Contains("--headless");
            new Thread(() => Read(headless)) { IsBackground = true }.Start();
            System.Windows.Forms.Application.Run();
            Say("Outlook closed");
            Environment.Exit(0);
        }

        /// <summary>Commands run on the UI thread; while a dialog a command opened is open, only dialogs/dismiss/type are taken.</summary>
        private static void Read(bool headless)
        {
            Run(() => Start(headless));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (Console.IsInputRedirected) Say("> " + line);
                if (line == "quit") break;
                if (line == "dialogs") ListDialogs();
                else if (line == "dismiss" || line.StartsWith("dismiss ")) Dismiss(line.Substring(7).Trim());
                else if (line.StartsWith("type ")) Enter(line.Substring(5));
                else if (pending != null) Say("a dialog is open; use dialogs / dismiss [button] / type <text>");
                else Run(() => Execute(line));
            }
            // Outlook closing closes the add-in's open dialogs, whether or not a command opened them.
            for (var n = 0; Dialogs(false).Length > 0 && n < 10; n++) Dismiss(null);
            Run(Quit);
        }

        private static void Run(Action action)
        {
            var done = new ManualResetEvent(false);
            ui.BeginInvoke((MethodInvoker)(() =>
            {
                try { action(); }
                catch (Refusal e) { Say(e.Message); }
                catch (Exception e) { Say("error: " + e); }
                finally { done.Set(); }
            }));
            Wait(done);
        }

        private static void Wait(WaitHandle done)
        {
            pending = null;
            while (!done.WaitOne(300))
            {
                if (Dialogs().Length == 0) continue;
                pending = done;
                ListDialogs();
                return;
            }
        }

        private static Form[] Dialogs(bool modalOnly = true)
        {
            return (Form[])ui.Invoke((Func<Form[]>)(() => System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f.Visible && (f.Modal || !modalOnly)).ToArray()));
        }

        private static IEnumerable<Control> All(Control c) { return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x))); }

        private static bool Secret(Control c) { var t = c as TextBox; return t != null && (t.UseSystemPasswordChar || t.PasswordChar != '\0'); }

        /// <summary>A dialog's message, labels and text boxes (password boxes masked), then its buttons.</summary>
        private static string Content(Form f)
        {
            var message = f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.GetValue(f) as string;
            var texts = All(f).Where(c => c is Label || c is TextBoxBase).Select(c => Secret(c) ? new string('*', c.Text.Length) : c.Text);
            return string.Join(" / ", new[] { message }.Concat(texts).Where(t => !string.IsNullOrEmpty(t)))
                + "  buttons: " + string.Join(", ", All(f).OfType<Button>().Where(b => b.Visible).Select(b => b.Text.Replace("&", "")));
        }

        private static void ListDialogs()
        {
            ui.Invoke((MethodInvoker)(() => { foreach (var f in Dialogs(false)) Say("dialog \"" + f.Text + "\": " + Content(f)); }));
        }

        /// <summary>Runs on the UI thread's timer (it ticks in dialogs' loops too): prints each dialog once as it appears.</summary>
        private static void Announce()
        {
            var open = Dialogs(false);
            announced.RemoveWhere(f => !open.Contains(f));
            foreach (var f in open.Where(announced.Add)) Say("dialog opened: " + f.Text + ": " + Content(f));
        }

        private static Form Top() { return Dialogs().LastOrDefault() ?? Dialogs(false).LastOrDefault(); }

        /// <summary>Types into the topmost dialog's focused (else first) text box.</summary>
        private static void Enter(string text)
        {
            ui.Invoke((MethodInvoker)(() =>
            {
                var f = Top();
                var box = f == null ? null : All(f).OfType<TextBoxBase>().Where(t => t.Visible && t.Enabled && !t.ReadOnly).OrderBy(t => !t.Focused).FirstOrDefault();
                if (box == null) { Say(f == null ? "no dialog is open" : "dialog \"" + f.Text + "\" has no text box"); return; }
                box.Text = text;
                Say("dialog \"" + f.Text + "\": typed " + (Secret(box) ? new string('*', text.Length) : text));
            }));
        }

        /// <summary>Presses the named button, or with "" the focused (else accept, else cancel) button; null closes the dialog.</summary>
        private static void Dismiss(string button)
        {
            ui.Invoke((MethodInvoker)(() =>
            {
                var f = Top();
                if (f == null) { Say("no dialog is open"); return; }
                var b = button == null ? null : All(f).OfType<Button>().FirstOrDefault(x => x.Visible && x.Text.Replace("&", "").Equals(button, StringComparison.OrdinalIgnoreCase))
                        ?? (button.Length == 0 ? f.ActiveControl as Button ?? f.AcceptButton as Button ?? f.CancelButton as Button : null);
                if (b == null && !string.IsNullOrEmpty(button)) { Say("no button " + button); return; }
                Say("dialog \"" + f.Text + "\": " + (b == null ? "closed" : "pressed " + b.Text.Replace("&", "")));
                if (b != null) b.PerformClick(); else f.Close();
            }));
            if (pending != null) Wait(pending);
        }

        /// <summary>What Outlook would not let a person do; printed without a stack trace.</summary>
        private sealed class Refusal : Exception
        {
            public Refusal(string message) : base(message) { }
        }

        private sealed class Services : IServiceProvider
        {
            /// <summary>
            /// Any service other than the Outlook Application comes back null in this host, whereas
            /// the VSTO runtime also answers for other host services an add-in may ask for.
            /// </summary>
            public object GetService(Type serviceType) { return serviceType == typeof(Microsoft.Office.Interop.Outlook.Application) ? app : null; }
        }

        /// <summary>Outlook with the seeded mailbox; `new Application()` gives it from now on.</summary>
        public static OutlookApp Open(string seedFile)
        {
            app = new OutlookApp(new Session(seedFile));
            ApplicationClass.Running = app;
            return app;
        }

        public static void Start(bool headless)
        {
            if (headless) Say("started headless: no explorer until open-explorer");
            else app.OpenExplorer();
            Say("loading add-in WelreDor");
            addIn = new ThisAddIn(new HostFactory(), new Services());
            addIn.Initialize();
            addIn.InitializeDataBindings();
            addIn.FinishInitialization();
            Say("add-in started; " + Help);
        }

        public static void Shutdown()
        {
            foreach (var i in app.InspectorList.All.ToList()) CloseInspector(i);
            // OnShutdown runs on every quit here, whereas Outlook by default closes without
            // running an add-in's shutdown code, so shutdown handling that works here may never
            // run there.
            if (addIn != null) addIn.OnShutdown();
            addIn = null;
            Say("add-in shut down");
        }

        private static void Quit()
        {
            try { Shutdown(); }
            finally { ExitThread(); }
        }

        /// <summary>Ends Application.Run; while the loop of a just closed dialog (which would take the quit message) has not unwound, the timer tries again.</summary>
        private static void ExitThread()
        {
            quitting = new System.Diagnostics.StackTrace().GetFrames().Count(f => f.GetMethod()?.Name == "RunLoop") > 1;
            if (!quitting) System.Windows.Forms.Application.ExitThread();
        }

        public static void Execute(string line)
        {
            var space = line.IndexOf(' ');
            var command = space < 0 ? line : line.Substring(0, space);
            var arg = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (command)
            {
                case "menu": Menu(); break;
                case "click": Click(arg); break;
                case "new": New(arg); break;
                case "receive": New(arg, a => { a.MeetingStatus = OlMeetingStatus.olMeetingReceived; a.OrganizerEntry = app.Mailbox.Find("Bo Lind"); }); break;
                case "import": New(arg, a => a.GlobalAppointmentID = a.GlobalAppointmentID.Substring(0, 80) + "7643616C2D55696401000000" + Hex.Of(Guid.NewGuid().ToString()) + "00"); break;
                case "change": Change(arg); break;
                case "delete": Delete(arg); break;
                case "copy": clipboard = new ItemSelection(new object[] { Item(arg) }); Say("copied #" + arg); break;
                case "paste": Paste(); break;
                case "calendar": ListCalendar(); break;
                case "folder": SwitchFolder(arg); break;
                case "open": OpenInspector(arg); break;
                case "ribbon": ListRibbon(); break;
                case "press": Press(arg); break;
                case "menuopen": OpenMenu(arg); break;
                case "choose": Choose(arg); break;
                case "save": Save(); break;
                case "send": Send(); break;
                case "invite": Invite(arg); break;
                case "close": CloseInspector(Current()); break;
                case "sent": foreach (var m in app.Mailbox.Sent.List.All.OfType<Mail>()) Say(m.ToString()); break;
                case "open-explorer": app.OpenExplorer(); break;
                default: Say(Help); break;
            }
        }

        // Explorer menu bar

        private static ExplorerWindow Explorer() { return app.Active ?? throw new Refusal("no explorer is open"); }

        private static void Menu()
        {
            var popups = Explorer().MenuBar.Items.All.OfType<Popup>().Where(p => p.Tag != null).ToList();
            if (popups.Count == 0) Say("the add-in has no menu");
            foreach (var p in popups)
            {
                Say("menu " + p.Text + " [" + p.Tag + "]");
                foreach (var c in p.Items.All) Say("  " + c.Text + " [" + c.Tag + "] " + State(c.Visible, c.Enabled));
            }
        }

        private static string State(bool visible, bool enabled) { return (visible ? "visible" : "hidden") + ", " + (enabled ? "enabled" : "disabled"); }

        private static void Click(string what)
        {
            var bar = Explorer().MenuBar;
            var b = bar.All(bar.Items.All, true).OfType<BarButton>().FirstOrDefault(c => what.Equals(c.Text, StringComparison.OrdinalIgnoreCase) || what.Equals(c.Tag, StringComparison.OrdinalIgnoreCase));
            if (b == null) Say("no menu item " + what);
            else if (!b.Visible || !b.Enabled) Say(b.Text + " is " + State(b.Visible, b.Enabled) + ": not clicked");
            else b.PerformClick();
        }

        // Calendar

        private static Folder Calendar()
        {
            var f = app.Active?.CurrentFolder as Folder;
            return f != null && f.DefaultItemType == OlItemType.olAppointmentItem ? f : app.Mailbox.Calendar;
        }

        private static Appointment Item(string index)
        {
            int n;
            var items = Calendar().List.All.OfType<Appointment>().ToList();
            if (!int.TryParse(index, out n) || n < 1 || n > items.Count) throw new Refusal("no appointment #" + index + " in " + Calendar().FolderPath);
            return items[n - 1];
        }

        private static DateTime Time(string text) { return DateTime.ParseExact(text.Trim(), "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture); }

        /// <summary>A new appointment; receive: a meeting request from Bo Lind; import: an item from a vCalendar file (its id carries the vCal-Uid).</summary>
        private static void New(string arg, Action<Appointment> kind = null)
        {
            var f = arg.Split('|');
            if (f.Length < 3) throw new Refusal("new <subject>|<start yyyy-MM-dd HH:mm>|<end>|<location>");
            var a = new Appointment(app.Mailbox) { Subject = f[0].Trim(), Start = Time(f[1]), End = Time(f[2]), Location = f.Length > 3 ? f[3].Trim() : "", Saved = true };
            kind?.Invoke(a);
            Say("adding to " + Calendar().FolderPath + ": " + a);
            Calendar().List.Add(a);
        }

        private static void Change(string arg)
        {
            var space = arg.IndexOf(' ');
            var a = Item(space < 0 ? arg : arg.Substring(0, space));
            var pair = space < 0 ? new string[0] : arg.Substring(space + 1).Split(new[] { '=' }, 2);
            if (pair.Length < 2) throw new Refusal("change <n> <subject|start|end|location|body|timezone>=<value>");
            var field = pair[0].Trim().ToLowerInvariant();
            var value = pair[1].Trim();
            if (field == "subject") a.Subject = value;
            else if (field == "start") { var length = a.End - a.Start; a.Start = Time(value); a.End = a.Start + length; } // Outlook keeps the duration
            else if (field == "end") a.End = Time(value);
            else if (field == "location") a.Location = value;
            else if (field == "body") a.Body = value;
            else if (field == "timezone") a.TimeZoneId = value;
            else throw new Refusal("no field " + field);
            Say("changed: " + a);
            // Title-casing the field gives the AppointmentItem property names Subject, Start, End,
            // Location and Body, but "timezone" gives Timezone, which Outlook has no property for
            // (its names are StartTimeZone and EndTimeZone). Changing the start also moves the end
            // here, yet only one PropertyChange is raised.
            a.RaisePropertyChange(CultureInfo.InvariantCulture.TextInfo.ToTitleCase(field));
            if (!a.RaiseWrite()) { Say("save cancelled by the add-in"); return; }
            a.LastModificationTime = DateTime.Now;
            a.Folder.List.Changed(a);
        }

        private static void Delete(string index)
        {
            var a = Item(index);
            var from = a.Folder;
            if (!from.RaiseBeforeItemMove(a, app.Mailbox.Deleted)) { Say("delete cancelled by the add-in"); return; }
            from.List.All.Remove(a);
            Say("moving to Deleted Items: " + a);
            app.Mailbox.Deleted.List.Add(a);
        }

        private static void Paste()
        {
            if (clipboard == null) { Say("nothing copied"); return; }
            var target = Calendar();
            if (!Explorer().Paste(clipboard, target)) { Say("paste cancelled by the add-in"); return; }
            foreach (var a in clipboard.All.OfType<Appointment>())
            {
                var copy = a.Copy();
                Say("pasting into " + target.FolderPath + ": " + copy);
                target.List.Add(copy);
            }
        }

        private static void ListCalendar()
        {
            var items = Calendar().List.All.OfType<Appointment>().ToList();
            Say(Calendar().FolderPath + ": " + items.Count + " item(s)");
            for (var i = 0; i < items.Count; i++) Say("  #" + (i + 1) + " " + items[i]);
        }

        private static void SwitchFolder(string path)
        {
            var f = app.Mailbox.AllFolders.FirstOrDefault(x => x.FolderPath.EndsWith(path, StringComparison.OrdinalIgnoreCase));
            if (f == null) Say("folders: " + string.Join(", ", app.Mailbox.AllFolders.Select(x => x.FolderPath)));
            else if (Explorer().SwitchTo(f)) Say("explorer shows " + f.FolderPath);
            else Say("folder switch cancelled by the add-in");
        }

        // Inspector and its ribbon

        private static InspectorWindow Current() { return app.InspectorList.All.LastOrDefault() ?? throw new Refusal("no inspector is open"); }

        private static void OpenInspector(string index)
        {
            var a = Item(index);
            var open = app.InspectorList.All.FirstOrDefault(x => x.CurrentItem == a);
            if (open != null)
            {
                app.InspectorList.All.Remove(open);
                app.InspectorList.All.Add(open);
                Say("inspector on " + a.Subject + " is already open");
                open.RaiseActivate();
                return;
            }
            var i = new InspectorWindow(a);
            app.InspectorList.All.Add(i);
            Say("inspector opened on " + a.Subject);
            app.InspectorList.Raise(i);
            foreach (var type in typeof(ThisAddIn).Assembly.GetTypes().Where(t => typeof(RibbonBase).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null))
            {
                var ribbon = (RibbonBase)Activator.CreateInstance(type);
                if (!(ribbon.RibbonType ?? "").Split(',').Any(r => r.Trim() == "Microsoft.Outlook.Appointment")) { ribbon.Dispose(); continue; }
                i.Ribbons.Add(ribbon);
                Event("Ribbon.Load " + ribbon.Name);
                ribbon.PerformLoad(i);
            }
            i.RaiseActivate();
        }

        private static IEnumerable<HostRibbonGroup> Groups(InspectorWindow i)
        {
            return i.Ribbons.SelectMany(r => r.Tabs).SelectMany(t => t.Groups).OfType<HostRibbonGroup>();
        }

        private static void Describe(RibbonControl c, string indent)
        {
            var menu = c as HostRibbonMenu;
            Say(indent + (menu != null ? "menu " : "button ") + c.Label + " [" + c.Name + "] " + State(c.Visible, c.Enabled));
            if (menu != null) foreach (var item in menu.Items) Describe(item, indent + "  ");
        }

        private static void ListRibbon()
        {
            foreach (var tab in Current().Ribbons.SelectMany(r => r.Tabs))
            {
                Say("tab " + tab.Label);
                foreach (var g in tab.Groups)
                {
                    Say("  group " + g.Label + (g.Visible ? "" : " (hidden)"));
                    foreach (var c in g.Items) Describe(c, "    ");
                }
            }
        }

        private static bool Matches(RibbonControl c, string what) { return what.Equals(c.Label, StringComparison.OrdinalIgnoreCase) || what.Equals(c.Name, StringComparison.OrdinalIgnoreCase); }

        /// <summary>The first matching control a person can see (its group shown), else the first match.</summary>
        private static T Find<T>(string what) where T : HostRibbonControl
        {
            var found = Groups(Current()).SelectMany(g => g.Items.OfType<T>().Where(c => Matches(c, what)).Select(c => new { g, c })).ToList();
            var visible = found.FirstOrDefault(x => x.g.Visible && x.c.Visible) ?? found.FirstOrDefault();
            if (visible == null) throw new Refusal("no ribbon control " + what);
            if (!visible.g.Visible || !visible.c.Visible || !visible.c.Enabled) throw new Refusal(what + " is " + State(visible.g.Visible && visible.c.Visible, visible.c.Enabled));
            return visible.c;
        }

        private static void Press(string what)
        {
            var b = Find<HostRibbonButton>(what);
            Event("RibbonButton.Click " + b.Label);
            b.PerformClick();
        }

        private static HostRibbonMenu OpenMenu(string what)
        {
            var m = Find<HostRibbonMenu>(what);
            Event("RibbonMenu.ItemsLoading " + m.Label);
            m.PerformItemsLoading();
            foreach (var item in m.Items) Describe(item, "  ");
            return m;
        }

        private static IEnumerable<RibbonControl> Flatten(IEnumerable<RibbonControl> items)
        {
            return items.SelectMany(c => new[] { c }.Concat(c is HostRibbonMenu ? Flatten(((HostRibbonMenu)c).Items) : Enumerable.Empty<RibbonControl>()));
        }

        private static void Choose(string arg)
        {
            var parts = arg.Split('|');
            if (parts.Length < 2) throw new Refusal("choose <menu label>|<item label>");
            var m = OpenMenu(parts[0].Trim());
            var item = Flatten(m.Items).OfType<HostRibbonButton>().FirstOrDefault(c => Matches(c, parts[1].Trim()));
            if (item == null) Say("no item " + parts[1].Trim() + " in " + m.Label);
            else if (!item.Visible || !item.Enabled) Say(item.Label + " is " + State(item.Visible, item.Enabled) + ": not chosen");
            else { Event("RibbonButton.Click " + item.Label); item.PerformClick(); }
        }

        private static void Save()
        {
            var a = (Appointment)Current().CurrentItem;
            if (!a.RaiseWrite()) { Say("save cancelled by the add-in"); return; }
            a.Saved = true;
            a.LastModificationTime = DateTime.Now;
            Say("saved: " + a);
            if (a.Folder == null) app.Mailbox.Calendar.List.Add(a);
            else a.Folder.List.Changed(a);
        }

        private static void Invite(string name)
        {
            var a = (Appointment)Current().CurrentItem;
            var r = (MailRecipient)a.Recipients.Add(name);
            Say(r.Resolve() ? "attendee " + r.Name + " <" + r.Address + ">" : "attendee " + name + " (not resolved)");
            a.RaisePropertyChange("RequiredAttendees");
        }

        /// <summary>Sends the meeting to its attendees (resource mailboxes accept at once), saves it and closes its window.</summary>
        private static void Send()
        {
            var i = Current();
            var a = (Appointment)i.CurrentItem;
            if (a.List.Count == 0) throw new Refusal("the appointment has no attendees to send to");
            var unknown = a.List.All.Where(r => !r.Resolve()).Select(r => r.Name).ToList();
            if (unknown.Count > 0) throw new Refusal("Outlook does not recognize: " + string.Join("; ", unknown));
            if (!a.RaiseSend()) { Say("send cancelled by the add-in"); return; }
            a.MeetingStatus = OlMeetingStatus.olMeeting;
            foreach (var r in a.List.All)
            {
                r.TrackingStatus = OlTrackingStatus.olTrackingDelivered;
                if (r.Entry.IsRoom) r.MeetingResponseStatus = OlResponseStatus.olResponseAccepted;
            }
            Say("meeting request sent to " + string.Join("; ", a.List.All.Select(r => r.Name)));
            Save();
            CloseInspector(i);
        }

        private static void CloseInspector(InspectorWindow i)
        {
            var a = i.CurrentItem as Appointment;
            if (a != null && !a.RaiseClose()) { Say("close cancelled by the add-in"); return; }
            i.RaiseDeactivate();
            i.RaiseClose();
            foreach (var r in i.Ribbons)
            {
                Event("Ribbon.Close " + r.Name);
                r.PerformClose();
                r.Dispose();
            }
            app.InspectorList.All.Remove(i);
            Say("inspector closed");
        }
    }
}
