using System;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;

namespace Tallerel
{
    public static class TallerelExtensions
    {
        public static Cookie Copy(this Cookie cookie)
        {
            return new Cookie(cookie.Name, cookie.Value, cookie.Path, cookie.Domain)
                { Expires = cookie.Expires, HttpOnly = cookie.HttpOnly, Secure = cookie.Secure };
        }

        public static bool IsComObject(this object value)
        {
            return value != null && Marshal.IsComObject(value);
        }

        /// <summary>The messages of the exception and of all its inner exceptions, outermost first.</summary>
        public static string ToAggregatedErrorMessage(this Exception exception)
        {
            var messages = new StringBuilder();
            for (var e = exception; e != null; e = e.InnerException)
                messages.Append(messages.Length == 0 ? "" : " ---> ").Append(e.Message);
            return messages.ToString();
        }

        /// <summary>The bytes of the string in the given encoding as upper-case hex, e.g. "/o" gives "2F6F".</summary>
        public static string ToHex(this string value, Encoding encoding)
        {
            return string.Concat(encoding.GetBytes(value).Select(b => b.ToString("X2")));
        }
    }
}
