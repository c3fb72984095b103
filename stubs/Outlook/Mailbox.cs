// Stands in for Outlook's mailbox: the session, its folders and items, recipients and the Exchange address book, all in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Outlook;
using TimeZone = Microsoft.Office.Interop.Outlook.TimeZone;

namespace OutlookStandIn
{
    public static class Hex
    {
        public static string Of(string s) { return Of(Encoding.ASCII.GetBytes(s)); }
        public static string Of(byte[] b) { return BitConverter.ToString(b).Replace("-", ""); }
        public static byte[] Bytes(string hex) { return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray(); }
        public static string NewId(string prefix) { return prefix + Guid.NewGuid().ToString("N").ToUpperInvariant(); }
    }

    /// <summary>MAPI properties by schema name; "proptag/0x..." tags, named properties, else a property of the object by name.</summary>
    public class Accessor : PropertyAccessor
    {
        public const string PropTagPrefix = "http://schemas.microsoft.com/mapi/proptag/0x";
        public const string GlobalObjectId = "http://schemas.microsoft.com/mapi/id/{6ED8DA90-450B-101B-98DA-00AA003F1305}/00030102";
        private readonly object owner;
        private readonly Dictionary<string, Func<object>> props;

        public Accessor(object owner, Dictionary<string, Func<object>> props) { this.owner = owner; this.props = props; }

        public object GetProperty(string SchemaName)
        {
            Func<object> get;
            // A schema name not in the table falls back to a .NET property of the owner by that
            // name, so a plain name such as Subject yields a value here; Outlook's
            // PropertyAccessor takes only schema names and raises an error for such a name.
            var value = props.TryGetValue(SchemaName, out get) ? get() : owner.GetType().GetProperty(SchemaName)?.GetValue(owner);
            if (value == null) throw new COMException("The property \"" + SchemaName + "\" is unknown or cannot be found.", unchecked((int)0x8004010F));
            return value;
        }

        public string BinaryToString(object Value) { return Hex.Of((byte[])Value); }
    }

    public class StoreInfo : Store
    {
        public StoreInfo(string name, OlExchangeStoreType type, string id) { DisplayName = name; ExchangeStoreType = type; Id = id; }
        public string DisplayName { get; }
        public OlExchangeStoreType ExchangeStoreType { get; }
        public string Id { get; }
    }

    public class ItemTimeZone : TimeZone
    {
        public string ID { get; set; } = TimeZoneInfo.Local.Id;
    }

    public class Session : NameSpace, Folders, Accounts, Account
    {
        public const string DnPrefix = "/o=Tallerel/ou=Exchange Administrative Group/cn=Recipients/cn=";
        public const string AbPreamble = "00000000DCA740C8C042101AB4B908002B2FE1820100000000000000";
        public readonly List<Entry> AddressBook = new List<Entry>();
        public readonly Entry Me;
        public readonly Folder Root, Calendar, Deleted, Contacts, Sent, PstRoot, PstCalendar;
        public OutlookApp App;
        public OlExchangeConnectionMode ExchangeConnectionMode { get; set; } = OlExchangeConnectionMode.olOnline;

        public Session(string seedFile)
        {
            var contacts = new List<Contact>();
            foreach (var f in File.ReadAllLines(seedFile).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")).Select(l => l.Split('|')))
            {
                if (f[0] == "contact") { contacts.Add(new Contact { FirstName = f[3], LastName = f[4], CompanyName = f[5], Email1Address = f[6] }); continue; }
                var e = new Entry(this, f[1], f[2], f[6]) { FirstName = f[3], LastName = f[4], CompanyName = f[5], IsRoom = f[0] == "room" };
                e.DailyBusy.AddRange(f[7].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(r => r.Split('-').Select(TimeSpan.Parse).ToArray()));
                AddressBook.Add(e);
                if (f[0] == "me") Me = e;
            }
            var mailbox = new StoreInfo("Mailbox - " + Me.Name, OlExchangeStoreType.olPrimaryExchangeMailbox,
                "0000000038A1BB1005E5101AA1BB08002B2A56C20000454D534D44422E444C4C00000000" + "1B55FA20AA6611CD9BC800AA002FC45A0C000000" + Hex.Of("exchange.tallerel.example") + "00" + Hex.Of(Me.DN) + "00");
            var pst = new StoreInfo("Personal Folders", OlExchangeStoreType.olNotExchange, "0000000038A1BB1005E5101AA1BB08002B2A56C200006D737073742E646C6C00000000" + Hex.NewId(""));
            Root = new Folder(this, mailbox, "", OlItemType.olMailItem);
            Calendar = new Folder(this, mailbox, "Calendar", OlItemType.olAppointmentItem);
            Deleted = new Folder(this, mailbox, "Deleted Items", OlItemType.olMailItem);
            Contacts = new Folder(this, mailbox, "Contacts", OlItemType.olContactItem);
            Sent = new Folder(this, mailbox, "Sent Items", OlItemType.olMailItem);
            PstRoot = new Folder(this, pst, "", OlItemType.olMailItem);
            PstCalendar = new Folder(this, pst, "Calendar", OlItemType.olAppointmentItem);
            Contacts.List.All.AddRange(contacts);
        }

        public IEnumerable<Folder> AllFolders { get { return new[] { Calendar, Deleted, Contacts, Sent, PstCalendar }; } }

        public Accounts Accounts { get { return this; } }
        /// <summary>
        /// Any index returns the session itself as the one account, with no range check, whereas
        /// Outlook's Accounts collection is 1-based and raises an error out of range.
        /// </summary>
        Account Accounts.this[object Index] { get { return this; } }
        public string SmtpAddress { get { return Me.Smtp; } }
        public Recipient CreateRecipient(string RecipientName) { return new MailRecipient(this, RecipientName); }
        public Recipient CurrentUser { get { return new MailRecipient(this, Me.Name, Me); } }
        public Folders Folders { get { return this; } }
        IEnumerator IEnumerable.GetEnumerator() { return new[] { Root, PstRoot }.GetEnumerator(); }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            switch (FolderType)
            {
                case OlDefaultFolders.olFolderCalendar: return Calendar;
                case OlDefaultFolders.olFolderContacts: return Contacts;
                case OlDefaultFolders.olFolderDeletedItems: return Deleted;
                case OlDefaultFolders.olFolderSentMail: return Sent;
                // Only four default folders exist here, and others such as the Inbox throw,
                // whereas Outlook returns those folders too.
                default: throw new COMException("No such default folder: " + FolderType);
            }
        }

        private Entry ById(string id)
        {
            var e = id == null ? null : AddressBook.FirstOrDefault(b => id.Equals(b.EntryID, StringComparison.OrdinalIgnoreCase) || id.EndsWith(Hex.Of(b.DN) + "00", StringComparison.OrdinalIgnoreCase));
            if (e == null) throw new COMException("The operation failed. An object could not be found.", unchecked((int)0x8004010F));
            return e;
        }

        public AddressEntry GetAddressEntryFromID(string ID) { return ById(ID); }
        public Recipient GetRecipientFromID(string EntryID) { var e = ById(EntryID); return new MailRecipient(this, e.Name, e); }

        /// <summary>Resolves a name as Outlook does: legacy DN, alias, display name or SMTP address in the address book, else an SMTP one-off.</summary>
        public Entry Find(string name)
        {
            name = (name ?? "").Trim();
            var e = AddressBook.FirstOrDefault(b => new[] { b.DN, b.Alias, b.Name, b.Smtp }.Any(n => name.Equals(n, StringComparison.OrdinalIgnoreCase)));
            return e ?? (name.Contains("@") ? new Entry(this, null, name, name) { Type = "SMTP" } : null);
        }

        /// <summary>An entry is busy in its seeded daily hours and in each calendar item it organizes or attends.</summary>
        public IEnumerable<Tuple<DateTime, DateTime>> BusyPeriods(Entry e, DateTime from, DateTime to)
        {
            for (var day = from.Date; day < to; day = day.AddDays(1))
                foreach (var r in e.DailyBusy)
                    yield return Tuple.Create(day + r[0], day + r[1]);
            foreach (var a in Calendar.List.All.OfType<Appointment>().Where(a => a.OrganizerEntry == e || a.List.All.Any(r => r.Entry != null && r.Entry.Address == e.Address)))
                yield return Tuple.Create(a.Start, a.End);
        }
    }

    public class Entry : AddressEntry, ExchangeUser
    {
        private readonly Session session;

        public Entry(Session session, string alias, string name, string smtp)
        {
            this.session = session; Alias = alias; Name = name; Smtp = smtp;
        }

        public string Alias { get; }
        public string Smtp { get; }
        public bool IsRoom { get; set; }
        public readonly List<TimeSpan[]> DailyBusy = new List<TimeSpan[]>();
        public string DN { get { return OutlookStandIn.Session.DnPrefix + Alias; } }
        public string EntryID { get { return Type == "EX" ? OutlookStandIn.Session.AbPreamble + Hex.Of(DN) + "00" : "00000000812B1FA4BEA310199D6E00DD010F5402" + Hex.Of(Smtp); } }
        public string Name { get; set; }
        public string Type { get; set; } = "EX";
        /// <summary>
        /// The setter ignores the value, while Outlook's AddressEntry.Address can be set.
        /// </summary>
        public string Address { get { return Type == "EX" ? DN : Smtp; } set { } }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CompanyName { get; set; }
        public string PrimarySmtpAddress { get { return Smtp; } }
        public NameSpace Session { get { return session; } }
        public OlDisplayType DisplayType { get { return OlDisplayType.olUser; } }
        public ContactItem GetContact() { return null; }
        public ExchangeUser GetExchangeUser() { return Type == "EX" ? this : null; }

        public PropertyAccessor PropertyAccessor
        {
            get
            {
                return new Accessor(this, new Dictionary<string, Func<object>>
                {
                    { Accessor.PropTagPrefix + "39FE001E", () => Smtp },
                    { Accessor.PropTagPrefix + "3003001E", () => Address },
                    { Accessor.PropTagPrefix + "0FFF0102", () => Hex.Bytes(EntryID) },
                });
            }
        }

        /// <summary>30 days from Start, one character per MinPerChar minutes: '0' free, '2' busy.</summary>
        public string GetFreeBusy(DateTime Start, int MinPerChar, object CompleteFormat)
        {
            var end = Start.AddDays(30);
            var busy = session.BusyPeriods(this, Start, end).ToList();
            var sb = new StringBuilder();
            for (var t = Start; t < end; t = t.AddMinutes(MinPerChar))
            {
                var slotEnd = t.AddMinutes(MinPerChar);
                // CompleteFormat is ignored and a busy slot is always '2', whereas Outlook gives
                // '1' for busy when CompleteFormat is false.
                sb.Append(busy.Any(p => p.Item1 < slotEnd && p.Item2 > t) ? '2' : '0');
            }
            return sb.ToString();
        }
    }

    public class MailRecipient : Recipient
    {
        private readonly Session session;
        private readonly string name;

        public MailRecipient(Session session, string name, Entry entry = null) { this.session = session; this.name = name; Entry = entry; }

        public Entry Entry { get; private set; }
        public string Address { get { return Entry?.Address; } }
        public AddressEntry AddressEntry { get { return Entry; } }
        public string EntryID { get { return Entry?.EntryID; } }
        public OlResponseStatus MeetingResponseStatus { get; set; }
        public string Name { get { return Entry?.Name ?? name; } }
        public PropertyAccessor PropertyAccessor { get { return Entry != null ? Entry.PropertyAccessor : new Accessor(this, new Dictionary<string, Func<object>>()); } }
        public bool Resolve() { Entry = Entry ?? session.Find(name); return Entry != null; }
        public bool Resolved { get { return Entry != null; } }
        public bool Sendable { get { return true; } }
        public OlTrackingStatus TrackingStatus { get; set; }
    }

    public class RecipientList : Recipients, IEnumerable
    {
        private readonly Session session;
        public readonly List<MailRecipient> All = new List<MailRecipient>();

        public RecipientList(Session session) { this.session = session; }

        public Recipient Add(string Name) { var r = new MailRecipient(session, Name); All.Add(r); return r; }
        public int Count { get { return All.Count; } }
        public void Remove(int Index) { All.RemoveAt(Index - 1); }
        /// <summary>
        /// A name not in the list makes First throw InvalidOperationException, and an int outside
        /// 1..Count throws ArgumentOutOfRangeException, where Outlook raises a COMException.
        /// </summary>
        public Recipient this[object Index] { get { return Index is int ? All[(int)Index - 1] : All.First(r => r.Name == (string)Index); } }
        public IEnumerator GetEnumerator() { return All.GetEnumerator(); }
    }

    public class Folder : MAPIFolder
    {
        private readonly Session session;
        private readonly StoreInfo store;

        public Folder(Session session, StoreInfo store, string name, OlItemType type)
        {
            this.session = session; this.store = store; Name = name; DefaultItemType = type;
            List = new ItemList(this);
        }

        public string Name { get; }
        public OlItemType DefaultItemType { get; }
        public string EntryID { get; } = Hex.NewId("00000000");
        public string FolderPath { get { return "\\\\" + store.DisplayName + (Name.Length > 0 ? "\\" + Name : ""); } }
        public readonly ItemList List;
        public Items Items { get { return List; } }
        public object MAPIOBJECT { get { return this; } }
        public Store Store { get { return store; } }
        public string StoreID { get { return store.Id; } }
        public PropertyAccessor PropertyAccessor { get { return new Accessor(this, new Dictionary<string, Func<object>> { { Accessor.PropTagPrefix + "0FFB0102", () => Hex.Bytes(StoreID) } }); } }
        public event MAPIFolderEvents_12_BeforeItemMoveEventHandler BeforeItemMove;

        public bool RaiseBeforeItemMove(object item, MAPIFolder moveTo)
        {
            var cancel = false;
            Program.Event("Folder.BeforeItemMove (" + FolderPath + " -> " + (moveTo == null ? "deleted" : moveTo.FolderPath) + ")");
            BeforeItemMove?.Invoke(item, moveTo, ref cancel);
            return !cancel;
        }
    }

    /// <summary>A folder's items; Find and Restrict take one condition "[Property] op 'value'" (dates in the current culture).</summary>
    public class ItemList : Items
    {
        private readonly Folder folder;
        public readonly List<object> All = new List<object>();

        public ItemList(Folder folder) { this.folder = folder; }

        public event ItemsEvents_ItemAddEventHandler ItemAdd;
        public event ItemsEvents_ItemChangeEventHandler ItemChange;

        public void Add(object item)
        {
            All.Add(item);
            var a = item as Appointment;
            if (a != null && a.Folder != folder)
            {
                a.Folder = folder;
                a.EntryID = Hex.NewId("00000000") + Hex.NewId("0700");
            }
            Program.Event("Items.ItemAdd (" + folder.FolderPath + ")");
            ItemAdd?.Invoke(item);
        }

        public void Changed(object item)
        {
            Program.Event("Items.ItemChange (" + folder.FolderPath + ")");
            ItemChange?.Invoke(item);
        }

        public object Find(string Filter) { return Match(Filter).FirstOrDefault(); }

        public Items Restrict(string Filter)
        {
            var restricted = new ItemList(folder);
            restricted.All.AddRange(Match(Filter));
            return restricted;
        }

        private IEnumerable<object> Match(string filter)
        {
            // Only one condition of this bracketed form parses, so AND, OR, NOT and @SQL queries,
            // which Outlook's Find and Restrict accept, throw the parse error here.
            var m = Regex.Match(filter ?? "", @"^\s*\[(\w+)\]\s*(>=|<=|<>|=|>|<)\s*'((?:[^']|'')*)'\s*$");
            if (!m.Success) throw new COMException("Cannot parse condition. Error at \"" + filter + "\".");
            var op = m.Groups[2].Value;
            var text = m.Groups[3].Value.Replace("''", "'");
            return All.ToList().Where(item =>
            {
                var value = item.GetType().GetProperty(m.Groups[1].Value)?.GetValue(item);
                if (value == null) return false;
                var c = value is DateTime ? ((DateTime)value).CompareTo(DateTime.Parse(text, CultureInfo.CurrentCulture)) : string.Compare(value.ToString(), text, StringComparison.OrdinalIgnoreCase);
                return op == "=" ? c == 0 : op == "<>" ? c != 0 : op == ">=" ? c >= 0 : op == "<=" ? c <= 0 : op == ">" ? c > 0 : c < 0;
            });
        }

        public IEnumerator GetEnumerator() { return All.ToList().GetEnumerator(); }
    }

    public class Appointment : AppointmentItem
    {
        private readonly Session session;

        public Appointment(Session session)
        {
            this.session = session;
            List = new RecipientList(session);
            OrganizerEntry = session.Me;
            var created = DateTime.Now;
            CreationTime = LastModificationTime = created;
            // The Outlook layout: class id, year/month/day 0, creation time, reserved, then 16 bytes of data.
            GlobalAppointmentID = "040000008200E00074C5B7101A82E00800000000" + Hex.Of(BitConverter.GetBytes(created.ToFileTimeUtc())) + "0000000000000000" + "10000000" + Hex.NewId("");
        }

        public Folder Folder { get; set; }
        public string EntryID { get; set; }
        public string GlobalAppointmentID { get; set; }
        public string Subject { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string Location { get; set; }
        public string Body { get; set; }
        /// <summary>
        /// AllDayEvent and IsRecurring are always false here, while in Outlook they reflect the
        /// item.
        /// </summary>
        public bool AllDayEvent { get { return false; } }
        public bool IsRecurring { get { return false; } }
        public int Duration { get { return (int)(End - Start).TotalMinutes; } }
        public DateTime CreationTime { get; }
        public DateTime LastModificationTime { get; set; }
        public bool Saved { get; set; }
        public OlMeetingStatus MeetingStatus { get; set; }
        public Entry OrganizerEntry { get; set; }
        public string Organizer { get { return OrganizerEntry.Name; } }
        public readonly RecipientList List;
        public Recipients Recipients { get { return List; } }
        public object Parent { get { return Folder ?? session.Calendar; } }
        public NameSpace Session { get { return session; } }
        public string TimeZoneId { get; set; } = TimeZoneInfo.Local.Id;
        public TimeZone StartTimeZone { get { return new ItemTimeZone { ID = TimeZoneId }; } }
        public TimeZone EndTimeZone { get { return new ItemTimeZone { ID = TimeZoneId }; } }
        public Inspector GetInspector { get { return session.App.InspectorFor(this); } }

        public PropertyAccessor PropertyAccessor
        {
            get
            {
                return new Accessor(this, new Dictionary<string, Func<object>>
                {
                    { Accessor.PropTagPrefix + "00410102", () => Hex.Bytes(OrganizerEntry.EntryID) },
                    { Accessor.PropTagPrefix + "0FF40003", () => 0x7 }, // PR_ACCESS: modify, read, delete
                    { Accessor.PropTagPrefix + "0FFF0102", () => EntryID == null ? null : Hex.Bytes(EntryID) },
                    { Accessor.PropTagPrefix + "0FFB0102", () => Hex.Bytes(((MAPIFolder)Parent).StoreID) },
                    { Accessor.GlobalObjectId, () => Hex.Bytes(GlobalAppointmentID) },
                });
            }
        }

        public event ItemEvents_10_SendEventHandler Send;
        public event ItemEvents_10_WriteEventHandler Write;
        public event ItemEvents_10_CloseEventHandler Close;
        public event ItemEvents_10_PropertyChangeEventHandler PropertyChange;

        public bool RaiseWrite() { var c = false; Program.Event("Item.Write"); Write?.Invoke(ref c); return !c; }
        public bool RaiseSend() { var c = false; Program.Event("Item.Send"); Send?.Invoke(ref c); return !c; }
        public bool RaiseClose() { var c = false; Program.Event("Item.Close"); Close?.Invoke(ref c); return !c; }
        public void RaisePropertyChange(string name) { Program.Event("Item.PropertyChange " + name); PropertyChange?.Invoke(name); }

        public Appointment Copy()
        {
            var copy = new Appointment(session) { Subject = Subject, Start = Start, End = End, Location = Location, Body = Body, MeetingStatus = MeetingStatus, OrganizerEntry = OrganizerEntry };
            foreach (var r in List.All) copy.List.All.Add(new MailRecipient(session, r.Name, r.Entry));
            return copy;
        }

        public override string ToString()
        {
            return string.Format("{0} | {1:yyyy-MM-dd HH:mm} - {2:HH:mm} | {3} | {4}", Subject, Start, End, Location, string.Join("; ", List.All.Select(r => r.Name + (r.Resolved ? "" : " (unresolved)"))));
        }
    }

    public class Contact : ContactItem
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CompanyName { get; set; }
        public string Email1Address { get; set; }
    }

    public class Mail : MailItem, Attachments
    {
        private readonly Session session;
        public readonly List<Tuple<string, long>> Files = new List<Tuple<string, long>>();

        public Mail(Session session) { this.session = session; }

        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public OlBodyFormat BodyFormat { get; set; }
        public Attachments Attachments { get { return this; } }

        public Attachment Add(object Source, object Type, object Position, object DisplayName)
        {
            var path = (string)Source;
            // Type and Position are ignored, and a path that does not exist throws
            // FileNotFoundException from FileInfo.Length rather than Outlook's COMException.
            Files.Add(Tuple.Create(DisplayName as string ?? Path.GetFileName(path), new FileInfo(path).Length));
            return new AddedAttachment();
        }

        private class AddedAttachment : Attachment { }

        IEnumerator IEnumerable.GetEnumerator() { return Files.GetEnumerator(); }

        public void Send()
        {
            // Nothing is delivered: the mail is only printed and added to the Sent Items list,
            // unlike Outlook, which submits it for sending.
            Program.Say("mail sent to " + To + ": " + Subject);
            session.Sent.List.Add(this);
        }

        public override string ToString()
        {
            return string.Format("{0} | {1} | body {2} chars | {3}", To, Subject, (Body ?? "").Length, Files.Count == 0 ? "no attachments" : string.Join(", ", Files.Select(f => f.Item1 + " (" + f.Item2 + " bytes)")));
        }
    }
}
