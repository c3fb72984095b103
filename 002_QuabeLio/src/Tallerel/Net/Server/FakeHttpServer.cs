/*
 * Listens with HttpListener on the given host and port and answers requests from a list of stubs.
 * A single background thread started by the constructor handles requests one at a time. A request
 * matches the first stub, in the order of Stub calls, with the same method and path, compared
 * case-insensitively. The stub must also have no expected body, or a body equal to the received
 * one as sent or URL-decoded. Unmatched requests get 404 and, unless ContinueOnFailedExpectation
 * is set, close the listener, which ends serving.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace Tallerel.Net.Server
{
    /// <summary>
    /// Answers HTTP requests from stubbed expectations, standing in for the booking server in DebugMode.
    /// </summary>
    public class FakeHttpServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly List<ApiExpectation> _expectations = new List<ApiExpectation>();

        /// <param name="host">"localhost", or "*" for every host name.</param>
        /// <param name="port">The default SiteUrl's port unless given.</param>
        public FakeHttpServer(string host, int port = 2135)
        {
            _listener.Prefixes.Add(string.Format("http://{0}:{1}/", host, port));
            _listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "FakeHttpServer" }.Start();
        }

        /// <summary>
        /// Whether an unexpected request is answered with 404 and serving goes on; otherwise the server stops after it.
        /// </summary>
        public bool ContinueOnFailedExpectation { get; set; }

        public void Stub(ApiExpectation expectation)
        {
            // Stub runs on the caller's thread while Answer reads the list on the serving thread,
            // so both take the same lock.
            lock (_expectations) _expectations.Add(expectation);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                // GetContext blocks until a request arrives. It throws once the listener is
                // closed, and that exception ends the thread.
                try { context = _listener.GetContext(); }
                catch (Exception) { return; } // closed by Dispose
                if (!Answer(context) && !ContinueOnFailedExpectation)
                {
                    Dispose();
                }
            }
        }

        private bool Answer(HttpListenerContext context)
        {
            var request = context.Request;
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            ApiExpectation match;
            lock (_expectations)
            {
                match = _expectations.FirstOrDefault(e =>
                    string.Equals(e.Method, request.HttpMethod, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(e.Url, request.Url.AbsolutePath, StringComparison.OrdinalIgnoreCase) &&
                    (e.Request == null || e.Request == body || e.Request == WebUtility.UrlDecode(body)));
            }
            var response = context.Response;
            // A matched stub with no Response becomes an empty body through the implicit string
            // conversion and is answered with the default 200 status.
            var answer = match == null ? null : match.Response ?? "";
            if (answer == null)
            {
                response.StatusCode = 404;
            }
            else if (answer.RedirectLocation != null)
            {
                // Redirect sets a 302 status and a Location header; no body is written.
                response.Redirect(answer.RedirectLocation);
            }
            else
            {
                var bytes = Encoding.UTF8.GetBytes(answer.Body ?? "");
                // Without a content type, the body is sent as UTF-8 HTML.
                response.ContentType = answer.ContentType ?? "text/html; charset=utf-8";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            response.Close();
            return match != null;
        }
    }
}
