using System;
using System.Security.Cryptography;
using System.Text;

namespace Tallerel.Cryptography
{
    /// <summary>
    /// Protects stored secrets for the current user (DPAPI on Windows; Mono keeps the user's key pair under ~/.config/.mono).
    /// </summary>
    public static class TallerelEncryption
    {
        static readonly byte[] Entropy = Encoding.UTF8.GetBytes("Tallerel.QuabeLio.Settings");

        public static string Encrypt(string value)
        {
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(value), Entropy, DataProtectionScope.CurrentUser));
        }

        public static string Decrypt(string value)
        {
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(value), Entropy, DataProtectionScope.CurrentUser));
        }
    }
}
