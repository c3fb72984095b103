using System;
using System.Linq;
using System.Text;

namespace Tallerel
{
    /// <summary>Legacy Exchange distinguished names ("/o=.../cn=alias") and the entry ids that carry them.</summary>
    public static class Utils
    {
        // An Exchange address-book entry id: flags, the EMS address-book provider uid, version and type, then the DN and a 0 byte.
        private const string DefaultUserEntryIDPreamble = "00000000DCA740C8C042101AB4B908002B2FE1820100000000000000";

        static Utils()
        {
            UserEntryIDPreamble = DefaultUserEntryIDPreamble;
        }

        public static int AssumedPreambleLength { get { return DefaultUserEntryIDPreamble.Length; } }

        public static string UserEntryIDPreamble { get; set; }

        public static bool IsLegacyExchangeDistinguishedName(string distinguishedName)
        {
            return distinguishedName != null && distinguishedName.StartsWith("/o=", StringComparison.OrdinalIgnoreCase);
        }

        public static string ConvertLegacyExchangeDistinguishedNameToEntryID(string distinguishedName)
        {
            return UserEntryIDPreamble + distinguishedName.ToHex(Encoding.ASCII) + "00";
        }

        /// <summary>
        /// The DN that an Exchange store entry id ends with, from the id as hex or as decoded text
        /// (a DN itself gives itself); null when there is none.
        /// </summary>
        public static string ParseLegacyExchangeDistinguishedNameFromStoreEntryId(string storeEntryId)
        {
            if (string.IsNullOrEmpty(storeEntryId))
                return null;
            var text = storeEntryId;
            if (text.Length % 2 == 0 && text.All(Uri.IsHexDigit))
                text = new string(Enumerable.Range(0, text.Length / 2).Select(i => (char)Convert.ToByte(text.Substring(i * 2, 2), 16)).ToArray());
            var start = text.IndexOf("/o=", StringComparison.OrdinalIgnoreCase);
            if (start < 0)
                return null;
            var end = text.IndexOf('\0', start);
            return end < 0 ? text.Substring(start) : text.Substring(start, end - start);
        }
    }
}
