using System;
using System.Collections.Generic;
using System.Net;
using QuabeLio.Descriptors;
using Tallerel;

namespace QuabeLio.Net
{
    /// <summary>
    /// Requests to the booking server; paths are relative to SiteUrl (e.g. "Booking.NET/OutlookService.mvc/Connect").
    /// A failed request throws WebException.
    /// </summary>
    public interface ITallerelHttpSession
    {
        CookieCollection Cookies { get; }
        IApplicationSettings Settings { get; }
        Uri SiteUri { get; }
        string Get(string path);
        string Post(string path, object jsonBody);
        string PostForm(string path, IDictionary<string, string> form);
        T PostJson<T>(string path, object jsonBody);
        byte[] Download(string url);
        void Synchronize(CalendarSyncRequest request);
    }
}
