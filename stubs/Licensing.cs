// Stand-in for the maker's licence check, which is not in the files. It shows a signature of
// this machine and refuses every key, so the program runs in lite mode (roles 1000-1002).
using System;
using System.Security.Cryptography;
using System.Text;

namespace Licensing
{
    public static class LicenceCheck
    {
        /// <summary>
        /// A signature of this machine, to show in the licence prompt.
        /// </summary>
        public static string SystemSignature()
        {
            using (var sha = SHA1.Create())
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName))).Replace("-", "").Substring(0, 20);
        }

        public static bool IsValidKey(string signature, string key)
        {
            return false;
        }
    }
}
