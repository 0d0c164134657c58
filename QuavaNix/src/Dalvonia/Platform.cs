using System.Text;

namespace Dalvonia
{
    public static class Platform
    {
        /// <summary>
        /// The 64-bit FNV-1a hash of the UTF-8 text: the key of an item in the restore, delta and
        /// finished lists.
        /// </summary>
        public static ulong ComputeHash(string sText)
        {
            ulong hash = 14695981039346656037UL;
            foreach (byte b in Encoding.UTF8.GetBytes(sText ?? string.Empty))
                hash = (hash ^ b) * 1099511628211UL;
            return hash;
        }
    }
}
