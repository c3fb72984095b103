/*
 * Sends every request to the booking server through one shared cookie container, building each URL
 * from the SiteUrl setting. Get, Post, PostForm, PostJson, Download and Synchronize all funnel
 * into Send, which picks GET or POST by whether a body was given, sets credentials and returns the
 * whole reply as bytes. The string methods decode those bytes as UTF-8, and PostJson also
 * deserializes them. Cookies set by one reply, such as after authentication, ride on each later
 * request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using QuabeLio.Descriptors;
using Tallerel;

namespace QuabeLio.Net
{
    /// <summary>
    /// The add-in's one session with the booking server: every request shares the cookie container, and the
    /// settings' server credentials are used when a server user name is set.
    /// </summary>
    public class TallerelHttpSession : ITallerelHttpSession
    {
        /// <summary>
        /// Request bodies and PostJson's replies both use this, so dates travel in the
        /// "\/Date(ms)\/" form in both directions.
        /// </summary>
        static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { DateFormatHandling = DateFormatHandling.MicrosoftDateFormat };
        /// <summary>
        /// Every request shares this container, and Cookies reads from it, so a session cookie from
        /// one reply is sent with each later request.
        /// </summary>
        readonly CookieContainer cookies = new CookieContainer();

        public TallerelHttpSession(IApplicationSettings settings) { Settings = settings; }

        public IApplicationSettings Settings { get; private set; }

        public Uri SiteUri
        {
            get
            {
                Uri uri;
                if (string.IsNullOrEmpty(Settings.SiteUrl) || !Uri.TryCreate(Settings.SiteUrl.TrimEnd('/') + "/", UriKind.Absolute, out uri))
                    throw new WebException("The booking server address (SiteUrl) is not set: '" + Settings.SiteUrl + "'");
                return uri;
            }
        }

        /// <summary>
        /// Only the cookies that the container would send to SiteUri.
        /// </summary>
        public CookieCollection Cookies { get { return cookies.GetCookies(SiteUri); } }

        public string Get(string path) { return Encoding.UTF8.GetString(Send(path, null, null)); }

        public string Post(string path, object jsonBody)
        {
            return Encoding.UTF8.GetString(Send(path, "application/json", JsonConvert.SerializeObject(jsonBody, JsonSettings)));
        }

        public string PostForm(string path, IDictionary<string, string> form)
        {
            return Encoding.UTF8.GetString(Send(path, "application/x-www-form-urlencoded", EncodeForm(form)));
        }

        public T PostJson<T>(string path, object jsonBody) { return JsonConvert.DeserializeObject<T>(Post(path, jsonBody), JsonSettings); }

        public byte[] Download(string url) { return Send(url, null, null); }

        public void Synchronize(CalendarSyncRequest request) { Post("Booking.NET/OutlookService.mvc/Synchronize", request); }

        internal static string EncodeForm(IDictionary<string, string> form)
        {
            // A null value is sent as an empty value. Keys and values are percent-escaped, so {"a
            // b": "c&d"} becomes "a%20b=c%26d", and an empty form gives "".
            return string.Join("&", form.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "")));
        }

        /// <summary>GET without a body, else POST; the path may also be absolute or rooted ("/Booking.NET/...").</summary>
        byte[] Send(string path, string contentType, string body)
        {
            var request = (HttpWebRequest)WebRequest.Create(new Uri(SiteUri, path));
            request.CookieContainer = cookies;
            // With no server user name, the process's default Windows credentials are used.
            request.Credentials = string.IsNullOrEmpty(Settings.ServerUserName)
                ? CredentialCache.DefaultCredentials
                : new NetworkCredential(Settings.ServerUserName, Settings.ServerPassword, Settings.ServerDomain);
            // Only a null body means GET. Post(path, null) still serializes to "null" and an empty
            // form gives "", so both of those are POSTs.
            if (body != null)
            {
                var bytes = Encoding.UTF8.GetBytes(body);
                request.Method = "POST";
                request.ContentType = contentType + "; charset=utf-8";
                using (var stream = request.GetRequestStream()) stream.Write(bytes, 0, bytes.Length);
            }
            // An error status makes GetResponse throw WebException, and nothing here catches it.
            using (var response = request.GetResponse())
            using (var stream = response.GetResponseStream())
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                return buffer.ToArray();
            }
        }
    }
}
