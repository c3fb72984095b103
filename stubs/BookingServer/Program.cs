// Stands in for the Tallerel booking server (Booking.NET): its HTTP endpoints on a plain HttpListener, answering from State.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BookingServer
{
    static class Program
    {
        const string Root = "/Booking.NET/";
        static readonly JsonSerializerSettings Out = new JsonSerializerSettings { DateFormatHandling = DateFormatHandling.MicrosoftDateFormat };
        static State state;
        static string dataFolder;

        class Reply
        {
            public int Status = 200;
            public string Type = "text/plain; charset=utf-8", Location;
            public byte[] Body = new byte[0];
            public List<string> Cookies = new List<string>();
        }

        // Usage: BookingServer.exe [port] [--seed file] [--suspended reason] [--disable ModuleName]... [--auth-mode 1|2]
        //        [--latest-version x.y.z.w] [--set SettingName=true|false]...
        static int Main(string[] args)
        {
            var port = 2135;
            var seed = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json");
            var changes = new List<Action<State>>();
            for (var i = 0; i < args.Length; i++)
            {
                if (!args[i].StartsWith("--")) { port = int.Parse(args[i]); continue; }
                var option = args[i];
                if (++i == args.Length) { Console.Error.WriteLine("Missing value for " + option); return 2; }
                var v = args[i];
                switch (option)
                {
                    case "--seed": seed = v; break;
                    case "--suspended": changes.Add(s => { s.Suspended = true; s.SuspendedReason = v; }); break;
                    case "--disable": changes.Add(s => s.DisabledModules.Add(v)); break;
                    case "--auth-mode": changes.Add(s => s.AuthenticationMode = int.Parse(v)); break;
                    case "--latest-version": changes.Add(s => s.LatestVersion = v); break;
                    case "--set": changes.Add(s => s.Settings[v.Split('=')[0]] = bool.Parse(v.Split('=')[1])); break;
                    default: Console.Error.WriteLine("Unknown option " + option); return 2;
                }
            }
            dataFolder = Path.GetDirectoryName(Path.GetFullPath(seed));
            state = JsonConvert.DeserializeObject<State>(File.ReadAllText(seed), State.In);
            changes.ForEach(c => c(state));

            var listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            Console.WriteLine("Booking server stand-in listening on http://localhost:" + port + "/");
            while (true)
            {
                var context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        static void Handle(HttpListenerContext c)
        {
            Reply r;
            try { lock (state) r = Route(c.Request); }
            catch (Exception e) { r = Text(e.GetType().Name + ": " + e.Message, e is JsonException || e is FormatException ? 400 : 500); }
            Console.WriteLine("{0:HH:mm:ss} {1} {2} -> {3}", DateTime.Now, c.Request.HttpMethod, c.Request.RawUrl, r.Status);
            try
            {
                var response = c.Response;
                response.StatusCode = r.Status;
                response.ContentType = r.Type;
                if (r.Location != null) response.RedirectLocation = r.Location;
                foreach (var cookie in r.Cookies) response.Headers.Add("Set-Cookie", cookie);
                response.ContentLength64 = r.Body.Length;
                response.OutputStream.Write(r.Body, 0, r.Body.Length);
                response.Close();
            }
            catch (Exception e) { Console.WriteLine("  reply not sent: " + e.Message); } // the client went away or the listener answered already
        }

        static Reply Route(HttpListenerRequest q)
        {
            var path = q.Url.AbsolutePath;
            bool get = q.HttpMethod == "GET", post = q.HttpMethod == "POST";
            var f = Fields(q);
            var user = state.SessionUser(Cookie(q, State.OutlookCookie)) ?? state.SessionUser(Cookie(q, State.WebCookie));
            if (get && (path == "/" || path.TrimEnd('/').Equals(Root.TrimEnd('/'), StringComparison.OrdinalIgnoreCase))) return Home(user);
            if (!path.StartsWith(Root, StringComparison.OrdinalIgnoreCase)) return NotFound();
            var p = path.Substring(Root.Length).ToLowerInvariant();
            if (get && p.StartsWith("download/"))
            {
                var name = Uri.UnescapeDataString(path.Substring(Root.Length + "download/".Length));
                var file = Path.Combine(dataFolder, state.UpdateFile ?? "");
                if (!name.Equals(state.UpdateFile, StringComparison.OrdinalIgnoreCase) || !File.Exists(file)) return NotFound();
                return new Reply { Type = "application/octet-stream", Body = File.ReadAllBytes(file) };
            }
            switch (p)
            {
                case "outlookservice.mvc/connect":
                    if (get) return Json(state.ConnectInfo());
                    break;
                case "outlookservice.mvc/authenticate":
                    if (!post) break;
                    var u = state.UserByDn(State.Str(f, "distinguishedName"));
                    // AutomaticIdentification (2) trusts the distinguished name; Password (1) checks the password too.
                    if (u == null || (state.AuthenticationMode != 2 && u.Password != State.Str(f, "password"))) return Text("", 401);
                    return WithCookie(Text(""), State.OutlookCookie, u);
                case "outlookservice.mvc/getuseridbydistinguishedname":
                    if (!post) break;
                    var byDn = state.UserByDn(State.Str(f, "distinguishedName"));
                    return Text(byDn == null ? "-1" : byDn.Id.ToString());
                case "outlookservice.mvc/checkfornewversion":
                    if (get) return Json(state.CheckVersion(State.Str(f, "version")));
                    break;
                case "outlookservice.mvc/getmeetingidbyappointmentid":
                    if (!post) break;
                    var meeting = state.MeetingByGid(State.Str(f, "appointmentId"));
                    return Text(meeting == null ? "-1" : meeting.Id.ToString());
                case "outlookservice.mvc/getmeetinginfobyappointmentid":
                    if (!post) break;
                    var info = state.MeetingByGid(State.Str(f, "appointmentId"));
                    return Json(info == null ? null : state.Info(info));
                case "outlookservice.mvc/getresourcelist":
                case "outlookservice.mvc/getotherresourcelist":
                    if (!post) break;
                    var period = State.Get(f, "Period") ?? f;
                    var start = State.Date(State.Get(period, "Start")) ?? DateTimeOffset.Now;
                    var except = state.MeetingByGid(State.Str(f, "appointmentId"));
                    return Json(state.ResourceList(p.EndsWith("otherresourcelist"), start, State.Date(State.Get(period, "End")) ?? start.AddHours(1), except == null ? 0 : except.Id));
                case "outlookservice.mvc/synchronize":
                    if (!post) break;
                    state.Synchronize(f);
                    return Text("");
                case "outlookservice.mvc/processcalendarevent":
                    if (!post) break;
                    state.ProcessEvent(f);
                    return Text("");
                case "outlook.mvc/newworkflow":
                case "outlook.mvc/editworkflow":
                    if (get || post) return Workflow(f, user, p.EndsWith("editworkflow") ? "EditWorkflow" : "NewWorkflow");
                    break;
                case "finalization.mvc/finalized":
                    var done = state.Meetings.FirstOrDefault(m => m.Id.ToString() == State.Str(f, "meetingId"));
                    if (get && done != null) return Html("Booking completed", "<p>Meeting " + done.Id + " is booked.</p>" + Completion(state.Info(done)));
                    break;
                case "account.mvc/login":
                    if (get || post) return Login(f, post);
                    break;
                case "account.mvc/create":
                    if (get || post) return Create(f, post);
                    break;
                case "account.mvc/settings":
                    if (user == null) return Redirect(Root + "Account.mvc/Login?returnUrl=" + Uri.EscapeDataString(Root + "Account.mvc/Settings"));
                    if (get) return Html("Settings", "<p>" + Enc(user.DistinguishedName) + "</p>" + UserForm("Account.mvc/Settings", null, user.Name, user.Email, null));
                    if (!post) break;
                    user.Name = State.Str(f, "name") ?? user.Name;
                    user.Email = State.Str(f, "email") ?? user.Email;
                    if (!string.IsNullOrEmpty(State.Str(f, "password"))) user.Password = State.Str(f, "password");
                    return Html("Settings saved", "<p>Your settings are saved.</p>" + Completion(UserInfo(user)));
                case "debug/state":
                    if (get) return Json(state);
                    break;
            }
            return NotFound();
        }

        /// <summary>Books the posted resources (resourceId, comma-separated or repeated) for the appointment in `descriptor`,
        /// or shows the free resources to choose from. EditWorkflow adds bookings to the appointment's existing meeting.</summary>
        static Reply Workflow(JObject f, User user, string action)
        {
            var descriptor = State.Get(f, "descriptor") ?? f;
            var a = Appointment.Parse(descriptor);
            var m = state.MeetingByGid(a.Gid);
            if (a.Gid != null && m == null && action == "EditWorkflow") return Html("Booking", "<p>The appointment has no meeting.</p>", 404);
            if (a.Gid == null || (m == null && !a.HasPeriod)) return Html("Booking", "<p>The appointment's GlobalAppointmentId and Period are needed.</p>", 400);
            DateTimeOffset start = m == null ? a.Start.Value : m.Start, end = m == null ? a.End.Value : m.End;
            var except = m == null ? 0 : m.Id;
            var ids = (State.Str(f, "resourceId") ?? "").Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
            string error = null;
            if (ids.Count > 0)
            {
                var unknown = ids.FirstOrDefault(id => state.Resource(id) == null);
                var busy = ids.Select(state.Resource).FirstOrDefault(r => r != null && !state.IsFree(r.Id, start, end, except));
                if (unknown != 0) error = "There is no resource " + unknown + ".";
                else if (busy != null) error = busy.Name + " is not available in this period.";
                else
                {
                    m = m ?? state.AddMeeting(a, user?.Id);
                    ids.ForEach(id => state.AddBooking(m, id, 1));
                    return Redirect(Root + "Finalization.mvc/Finalized?meetingId=" + m.Id);
                }
            }
            var html = new StringBuilder(error == null ? "" : "<p class=\"error\">" + Enc(error) + "</p>");
            html.AppendFormat("<p>{0} {1:dd-MM-yyyy HH:mm} - {2:HH:mm}</p><form method=\"post\" action=\"{3}Outlook.mvc/{4}\">", Enc(a.Subject), start, end, Root, action);
            html.AppendFormat("<input type=\"hidden\" name=\"descriptor\" value=\"{0}\" />", Enc(descriptor.Type == JTokenType.String ? (string)descriptor : descriptor.ToString(Formatting.None)));
            foreach (var r in state.Resources.Where(r => state.IsFree(r.Id, start, end, except)))
                html.AppendFormat("<p><label><input type=\"checkbox\" name=\"resourceId\" value=\"{0}\" /> {1} ({2}, {3})</label></p>", r.Id, Enc(r.Name), Enc(r.Location), Enc(r.Category));
            return Html("Book resources", html + "<input type=\"submit\" value=\"Book\" /></form>", error == null ? 200 : 409);
        }

        static Reply Login(JObject f, bool post)
        {
            var u = post ? state.FindUser(State.Str(f, "userName")) : null;
            if (u != null && u.Password == State.Str(f, "password"))
            {
                var back = State.Str(f, "returnUrl");
                return WithCookie(back != null && back.StartsWith("/") ? Redirect(back) : Html("Logged in", "<p>Welcome " + Enc(u.Name) + ".</p>" + Completion(UserInfo(u))), State.WebCookie, u);
            }
            var form = "<form method=\"post\" action=\"" + Root + "Account.mvc/Login\">" + Input("User (e-mail or distinguished name)", "userName", State.Str(f, "userName"))
                       + Input("Password", "password", null, "password") + "<input type=\"hidden\" name=\"returnUrl\" value=\"" + Enc(State.Str(f, "returnUrl")) + "\" /><input type=\"submit\" value=\"Log in\" /></form>";
            return Html("Log in", (post ? "<p class=\"error\">Wrong user or password.</p>" : "") + form, post ? 401 : 200);
        }

        /// <summary>Shows the account form (prefilled from name, email, distinguishedName); with a password it adds the user.</summary>
        static Reply Create(JObject f, bool post)
        {
            string name = State.Str(f, "name"), email = State.Str(f, "email"), dn = State.Str(f, "distinguishedName"), password = State.Str(f, "password");
            string error = null;
            var status = 200;
            if (post && !string.IsNullOrEmpty(password))
            {
                if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(dn)) { error = "Name and distinguished name are needed."; status = 400; }
                else if (state.UserByDn(dn) != null) { error = "There is an account for " + dn + " already."; status = 409; }
                else
                {
                    var u = state.AddUser(name, email, dn, password);
                    return WithCookie(Html("Account created", "<p>Account " + u.Id + " is created.</p>" + Completion(UserInfo(u))), State.WebCookie, u);
                }
            }
            return Html("Create account", UserForm("Account.mvc/Create", error, name, email, dn), status);
        }

        static string UserForm(string action, string error, string name, string email, string dn)
        {
            return (error == null ? "" : "<p class=\"error\">" + Enc(error) + "</p>") + "<form method=\"post\" action=\"" + Root + action + "\">"
                   + Input("Name", "name", name) + Input("E-mail", "email", email) + (action.EndsWith("Create") ? Input("Distinguished name", "distinguishedName", dn) : "")
                   + Input("Password", "password", null, "password") + "<input type=\"submit\" value=\"Save\" /></form>";
        }

        static Reply Home(User user)
        {
            return Html("Tallerel Booking", (user == null ? "<p>Not logged in.</p>" : "<p>Logged in as " + Enc(user.Name) + ".</p>")
                + string.Concat(new[] { "Login", "Create", "Settings" }.Select(x => "<p><a href=\"" + Root + "Account.mvc/" + x + "\">" + x + "</a></p>")));
        }

        static object UserInfo(User u) { return new { u.Id, u.Name, u.Email, u.DistinguishedName }; }

        static string Completion(object data)
        {
            return "<input id=\"CompletionData\" name=\"CompletionData\" type=\"hidden\" value=\"" + Enc(JsonConvert.SerializeObject(data, Out)) + "\" />";
        }

        static string Input(string label, string name, string value, string type = "text")
        {
            return "<p><label>" + label + " <input type=\"" + type + "\" name=\"" + name + "\" value=\"" + Enc(value) + "\" /></label></p>";
        }

        static string Enc(string s) { return WebUtility.HtmlEncode(s ?? ""); }

        // Request reading: query string and body (JSON or form) merged into one object; repeated form fields joined by ","
        static JObject Fields(HttpListenerRequest q)
        {
            var f = new JObject();
            Form(q.Url.Query.TrimStart('?'), f);
            if (!q.HasEntityBody) return f;
            string body;
            using (var reader = new StreamReader(q.InputStream, q.ContentEncoding)) body = reader.ReadToEnd();
            if ((q.ContentType ?? "").Contains("json") || body.TrimStart().StartsWith("{"))
            {
                var json = State.ParseJson(body) as JObject;
                if (json != null) f.Merge(json);
            }
            else Form(body, f);
            return f;
        }

        static void Form(string s, JObject f)
        {
            foreach (var pair in s.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = pair.Split(new[] { '=' }, 2);
                var key = Uri.UnescapeDataString(kv[0].Replace('+', ' '));
                var value = kv.Length < 2 ? "" : Uri.UnescapeDataString(kv[1].Replace('+', ' '));
                f[key] = f[key] == null ? value : (string)f[key] + "," + value;
            }
        }

        static string Cookie(HttpListenerRequest q, string name)
        {
            return (q.Headers["Cookie"] ?? "").Split(';').Select(c => c.Trim().Split(new[] { '=' }, 2))
                .Where(kv => kv.Length == 2 && kv[0] == name).Select(kv => kv[1]).LastOrDefault();
        }

        // Replies
        static Reply Text(string s, int status = 200) { return new Reply { Status = status, Body = Encoding.UTF8.GetBytes(s) }; }

        static Reply Json(object o)
        {
            return new Reply { Type = "application/json; charset=utf-8", Body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(o, Out)) };
        }

        static Reply Html(string title, string body, int status = 200)
        {
            var page = "<!DOCTYPE html><html><head><meta charset=\"utf-8\" /><title>" + Enc(title) + "</title></head><body><h1>" + Enc(title) + "</h1>" + body + "</body></html>";
            return new Reply { Status = status, Type = "text/html; charset=utf-8", Body = Encoding.UTF8.GetBytes(page) };
        }

        static Reply Redirect(string url) { return new Reply { Status = 302, Location = url }; }

        static Reply NotFound() { return Text("Not found", 404); }

        static Reply WithCookie(Reply r, string name, User u)
        {
            r.Cookies.Add(name + "=" + state.NewSession(u) + "; path=/; HttpOnly");
            return r;
        }
    }
}
