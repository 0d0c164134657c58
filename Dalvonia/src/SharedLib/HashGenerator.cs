using System;
using System.Security.Cryptography;
using System.Text;

namespace SharedLib
{
    public static class HashGenerator
    {
        /// <summary>
        /// The first eight bytes of the SHA-256 of the UTF-8 text, as a decimal UInt64; with bIgnoreCase the text
        /// is lower-cased first.
        /// </summary>
        public static string sComputeHashForString(string text, bool bIgnoreCase)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(bIgnoreCase ? text.ToLowerInvariant() : text));
                return BitConverter.ToUInt64(hash, 0).ToString();
            }
        }
    }
}
