/*
 * A stubbed answer. A plain string converts implicitly into a response with that body and no
 * content type or redirect.
 */
namespace Tallerel.Net.Server
{
    public class ApiResponse
    {
        public string Body { get; set; }
        public string ContentType { get; set; }
        public string RedirectLocation { get; set; }

        public static implicit operator ApiResponse(string body)
        {
            return new ApiResponse { Body = body };
        }
    }
}
