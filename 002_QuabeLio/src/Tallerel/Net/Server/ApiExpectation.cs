namespace Tallerel.Net.Server
{
    /// <summary>
    /// A request the <see cref="FakeHttpServer"/> expects (method, path and, when given, body) and its answer.
    /// </summary>
    public class ApiExpectation
    {
        public string Method { get; set; }
        public string Request { get; set; }
        public ApiResponse Response { get; set; }
        public string Url { get; set; }
    }
}
