using System;
using System.Collections.Generic;
using QuabeLio.Net;

namespace QuabeLio.Web
{
    /// <summary>
    /// A workflow on the booking site: the page it starts on (posted to when it has form data) and what the
    /// final page hands back in its CompletionData field.
    /// </summary>
    public class BrowserScenario
    {
        public BrowserScenario(ITallerelHttpSession session, string path, IDictionary<string, string> form = null)
        {
            Session = session;
            StartUri = new Uri(session.SiteUri, path);
            if (form != null) PostData = TallerelHttpSession.EncodeForm(form);
        }

        public ITallerelHttpSession Session { get; private set; }
        public Uri StartUri { get; private set; }
        public string PostData { get; private set; }
        public string CompletionData { get; private set; }
        public Action<string> Completed { get; set; }

        public virtual void Complete(string completionData)
        {
            CompletionData = completionData;
            if (Completed != null) Completed(completionData);
        }
    }
}
