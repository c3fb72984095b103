// Stands in for the booking server's data and rules: users, resources, meetings and what the add-in sent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BookingServer
{
    public class User
    {
        public int Id;
        public string Name, Email, DistinguishedName, Password;
    }

    public class Resource
    {
        public int Id, LocationId, Capacity;
        public string Name, Location, Category, ImageName, ExchangeAddress, ExchangeDistinguishedName;
        public bool Other; // true: an "other resource" (GetOtherResourceList), false: a room (GetResourceList)
    }

    public class Booking
    {
        public int Id, ResourceId, Quantity = 1;
    }

    public class Meeting
    {
        public int Id;
        public int? OwnerId;
        public string GlobalAppointmentId, EntryId, Subject, TimeZone;
        public DateTimeOffset Start, End;
        public bool Cancelled;
        public List<Booking> Bookings = new List<Booking>();
    }

    /// <summary>An appointment as the add-in describes it (AppointmentDescriptor), read leniently.</summary>
    public class Appointment
    {
        public string Gid, EntryId, Subject, TimeZone;
        public DateTimeOffset? Start, End;
        public bool HasPeriod { get { return Start != null && End != null; } }

        public static Appointment Parse(JToken t)
        {
            if (t != null && t.Type == JTokenType.String) t = State.ParseJson((string)t);
            var id = State.Get(t, "Id");
            var p = State.Get(t, "Period") ?? t;
            var tz = State.Get(p, "TimeZone") ?? State.Get(p, "StartTimeZone") ?? State.Get(t, "TimeZone");
            return new Appointment
            {
                Gid = State.Str(t, "GlobalAppointmentId") ?? (id is JObject ? State.Str(id, "GlobalAppointmentId") : (string)(id as JValue)),
                EntryId = State.Str(t, "EntryId"), Subject = State.Str(t, "Subject"),
                TimeZone = tz is JObject ? State.Str(tz, "Id") : (string)(tz as JValue),
                Start = State.Date(State.Get(p, "Start")), End = State.Date(State.Get(p, "End")),
            };
        }
    }

    public class State
    {
        public const string OutlookCookie = ".ASPXAUTHOutlook", WebCookie = ".ASPXAUTH";
        public static readonly JsonSerializerSettings In = new JsonSerializerSettings { DateParseHandling = DateParseHandling.DateTimeOffset };

        public string ServerVersion = "2.3.0.4064", LatestVersion = "2.4.0.0", UpdateFile, SuspendedReason = "";
        public int AuthenticationMode = 1;
        public bool Suspended;
        public List<string> DisabledModules = new List<string>();
        public Dictionary<string, bool> Settings = new Dictionary<string, bool>();
        public List<User> Users = new List<User>();
        public List<Resource> Resources = new List<Resource>();
        public List<Meeting> Meetings = new List<Meeting>();
        public List<JObject> Events = new List<JObject>(), Syncs = new List<JObject>();
        [JsonIgnore] public Dictionary<string, int> Sessions = new Dictionary<string, int>();

        public object ConnectInfo()
        {
            var v = Version.Parse(ServerVersion);
            return new
            {
                ServerVersion = new { v.Major, v.Minor, v.Build, v.Revision }, AuthenticationMode, Suspended, SuspendedReason = SuspendedReason ?? "",
                DisabledModules = DisabledModules.Count == 0 ? null : DisabledModules,
                OutlookAuthCookieName = OutlookCookie, WebAuthCookieName = WebCookie, Settings,
            };
        }

        public object CheckVersion(string version)
        {
            var newer = Normalize(LatestVersion) > Normalize(version);
            return new { NewVersionAvailable = newer, Version = LatestVersion, DownloadUrl = newer ? "/Booking.NET/Download/" + UpdateFile : null };
        }

        static Version Normalize(string s)
        {
            Version v;
            if (!Version.TryParse(s ?? "", out v)) return new Version(0, 0, 0, 0);
            return new Version(v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0));
        }

        // Users and sessions
        public User UserByDn(string dn) { return Users.FirstOrDefault(u => string.Equals(u.DistinguishedName, dn, StringComparison.OrdinalIgnoreCase)); }

        public User FindUser(string key)
        {
            return UserByDn(key) ?? Users.FirstOrDefault(u => string.Equals(u.Email, key, StringComparison.OrdinalIgnoreCase) || string.Equals(u.Name, key, StringComparison.OrdinalIgnoreCase));
        }

        public User AddUser(string name, string email, string dn, string password)
        {
            var u = new User { Id = Users.Select(x => x.Id).DefaultIfEmpty().Max() + 1, Name = name, Email = email, DistinguishedName = dn, Password = password };
            Users.Add(u);
            return u;
        }

        public string NewSession(User u)
        {
            var token = Guid.NewGuid().ToString("N");
            Sessions[token] = u.Id;
            return token;
        }

        public User SessionUser(string token)
        {
            int id;
            return token != null && Sessions.TryGetValue(token, out id) ? Users.FirstOrDefault(u => u.Id == id) : null;
        }

        // Resources and meetings
        public Resource Resource(int id) { return Resources.FirstOrDefault(r => r.Id == id); }

        public Meeting MeetingByGid(string gid) { return gid == null ? null : Meetings.FirstOrDefault(m => !m.Cancelled && m.GlobalAppointmentId == gid); }

        public bool IsFree(int resourceId, DateTimeOffset start, DateTimeOffset end, int exceptMeetingId)
        {
            return !Meetings.Any(m => !m.Cancelled && m.Id != exceptMeetingId && m.Start < end && start < m.End && m.Bookings.Any(b => b.ResourceId == resourceId));
        }

        public object Describe(Resource r, DateTimeOffset start, DateTimeOffset end, int exceptMeetingId)
        {
            return new
            {
                r.Id, r.Name, Available = IsFree(r.Id, start, end, exceptMeetingId), r.Location, r.LocationId, r.Category, r.Capacity, r.ImageName,
                r.ExchangeAddress, r.ExchangeDistinguishedName,
            };
        }

        public IEnumerable<object> ResourceList(bool other, DateTimeOffset start, DateTimeOffset end, int exceptMeetingId)
        {
            return Resources.Where(r => r.Other == other).Select(r => Describe(r, start, end, exceptMeetingId)).ToList();
        }

        /// <summary>The meeting as Finalized's CompletionData and GetMeetingInfoByAppointmentId describe it.</summary>
        public object Info(Meeting m)
        {
            var resources = m.Bookings.Select(b => Resource(b.ResourceId)).ToList();
            return new
            {
                MeetingId = m.Id,
                Location = string.Join(", ", resources.Select(r => r.Name).Concat(resources.Select(r => r.Location).Distinct())),
                OutlookEntryId = m.EntryId,
                MeetingPeriod = new { m.Start, m.End, m.TimeZone },
                BookingInfo = m.Bookings.Select(b => new
                {
                    b.Id, Resource(b.ResourceId).Name, b.Quantity,
                    BookingPeriod = m.Start.ToString("dd-MM-yyyy HH:mm", CultureInfo.InvariantCulture) + " - " + m.End.ToString("HH:mm", CultureInfo.InvariantCulture),
                    Resource = Describe(Resource(b.ResourceId), m.Start, m.End, m.Id),
                }).ToList(),
            };
        }

        public Meeting AddMeeting(Appointment a, int? ownerId)
        {
            var m = new Meeting
            {
                Id = Meetings.Count + 1, OwnerId = ownerId, GlobalAppointmentId = a.Gid, EntryId = a.EntryId ?? Guid.NewGuid().ToString(),
                Subject = a.Subject, TimeZone = a.TimeZone ?? "UTC", Start = a.Start.Value, End = a.End.Value,
            };
            Meetings.Add(m);
            return m;
        }

        public void AddBooking(Meeting m, int resourceId, int quantity)
        {
            if (m.Bookings.Any(b => b.ResourceId == resourceId)) return;
            m.Bookings.Add(new Booking { Id = Meetings.Sum(x => x.Bookings.Count) + 1, ResourceId = resourceId, Quantity = quantity });
        }

        static void Move(Meeting m, Appointment a)
        {
            m.Start = a.Start.Value;
            m.End = a.End.Value;
            m.TimeZone = a.TimeZone ?? m.TimeZone;
            m.Subject = a.Subject ?? m.Subject;
            m.EntryId = a.EntryId ?? m.EntryId;
        }

        // Calendar events and synchronisation
        static readonly string[] EventTypes = { "Added", "Modified", "Deleted", "Copy" }; // numbers as QuabeLio.Booking.EventType

        public void ProcessEvent(JObject e)
        {
            var type = Str(e, "EventType") ?? "";
            int n;
            if (int.TryParse(type, out n) && n >= 0 && n < EventTypes.Length) type = EventTypes[n];
            type = EventTypes.FirstOrDefault(x => x.Equals(type, StringComparison.OrdinalIgnoreCase)) ?? type;
            var original = Get(e, "Original");
            if (type == "Added" && original != null && original.Type != JTokenType.Null) type = "Copy";
            var a = Appointment.Parse(Get(e, "Appointment"));
            var m = MeetingByGid(a.Gid);
            int? affected = null;
            if (type == "Modified" && m != null && a.HasPeriod) { Move(m, a); affected = m.Id; }
            else if (type == "Deleted" && m != null) { m.Cancelled = true; affected = m.Id; }
            else if (type == "Copy" && m == null && a.HasPeriod && a.Gid != null)
            {
                var from = MeetingByGid(Appointment.Parse(original).Gid);
                var free = from == null ? new List<Booking>() : from.Bookings.Where(b => IsFree(b.ResourceId, a.Start.Value, a.End.Value, 0)).ToList();
                if (free.Count > 0)
                {
                    var copy = AddMeeting(a, from.OwnerId);
                    foreach (var b in free) AddBooking(copy, b.ResourceId, b.Quantity);
                    affected = copy.Id;
                }
            }
            Events.Add(new JObject
            {
                ["Received"] = DateTimeOffset.Now, ["EventType"] = type, ["GlobalAppointmentId"] = a.Gid, ["CausedBy"] = Str(e, "CausedBy"),
                ["MeetingId"] = affected, ["Request"] = e,
            });
        }

        public void Synchronize(JObject request)
        {
            var ignore = new HashSet<string>(((Get(request, "IgnoreIds") as JArray) ?? new JArray()).Select(t => t is JObject ? Str(t, "GlobalAppointmentId") : (string)t));
            var updated = new JArray();
            foreach (var t in (Get(request, "Appointments") as JArray) ?? new JArray())
            {
                var a = Appointment.Parse(t);
                var m = ignore.Contains(a.Gid) ? null : MeetingByGid(a.Gid);
                if (m == null || !a.HasPeriod) continue;
                if (m.Start != a.Start || m.End != a.End) updated.Add(m.Id);
                Move(m, a);
            }
            Syncs.Add(new JObject
            {
                ["Received"] = DateTimeOffset.Now, ["Owner"] = Str(request, "OwnerDistinguisedName") ?? Str(request, "OwnerDistinguishedName"),
                ["UpdatedMeetingIds"] = updated, ["Request"] = request,
            });
        }

        // Lenient JSON reading: case-insensitive names; dates as MS-AJAX "\/Date(ms+hhmm)\/" or ISO 8601
        public static JToken ParseJson(string s) { return JsonConvert.DeserializeObject<JToken>(s, In); }

        public static JToken Get(JToken t, string name) { return (t as JObject)?.GetValue(name, StringComparison.OrdinalIgnoreCase); }

        public static string Str(JToken t, string name)
        {
            var v = Get(t, name);
            return v == null || v.Type == JTokenType.Null ? null : v is JValue ? (string)v : v.ToString(Formatting.None);
        }

        public static DateTimeOffset? Date(JToken v)
        {
            var o = (v as JValue)?.Value;
            if (o is DateTimeOffset) return (DateTimeOffset)o;
            if (o is DateTime) return new DateTimeOffset((DateTime)o);
            var s = o as string;
            if (string.IsNullOrEmpty(s)) return null;
            var ms = Regex.Match(s, @"Date\((-?\d+)(([+-])(\d\d)(\d\d))?\)");
            if (!ms.Success) return DateTimeOffset.Parse(s, CultureInfo.InvariantCulture);
            var d = DateTimeOffset.FromUnixTimeMilliseconds(long.Parse(ms.Groups[1].Value));
            if (!ms.Groups[2].Success) return d;
            var minutes = int.Parse(ms.Groups[4].Value) * 60 + int.Parse(ms.Groups[5].Value);
            return d.ToOffset(TimeSpan.FromMinutes(ms.Groups[3].Value == "-" ? -minutes : minutes));
        }
    }
}
