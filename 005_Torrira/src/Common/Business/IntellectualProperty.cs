/*
 * Decides whether the IP48 feature is on for a company. It compares a Base64 SHA-1 hash of the
 * upper-cased context name plus ".IP48ENABLED" with the "IP48" property stored on the company
 * page.
 */
namespace Torrira.Common.Business
{
    using System;
    using System.Security.Cryptography;
    using System.Text;
    using DirectoryServer;
    using Torrira.Common.Collections;

    public class IntellectualProperty
    {
        public static byte[] GetIp48Hash(string _contextName)
        {
            return GetHash(_contextName.ToUpperInvariant() + ".IP48ENABLED");
        }

        public static string GetIp48HashStr(string _contextName)
        {
            return Convert.ToBase64String(GetIp48Hash(_contextName));
        }

        /// <summary>
        /// The text is encoded as ASCII, so any non-ASCII character becomes '?' before hashing.
        /// </summary>
        public static byte[] GetHash(string _value)
        {
            SHA1CryptoServiceProvider CryptoProvider = new SHA1CryptoServiceProvider();
            return CryptoProvider.ComputeHash(Encoding.ASCII.GetBytes(_value));
        }

        /// <summary>
        /// Returns false when the page properties are not a SortedListEx. A missing "IP48" entry is
        /// compared as an empty string, which never equals a 28-character Base64 SHA-1 value.
        /// </summary>
        public static bool IsIp48Enable(DirectoryServerClient _dirSvrClient, uint _contextId, string _contextName)
        {
            SortedListEx sortedList = _dirSvrClient.GetItemPageProperties(_contextId, PageType.Company) as SortedListEx;
            if (sortedList != null)
            {
                string ip48Hash = GetIp48HashStr(_contextName);
                return (string)(sortedList["IP48"] ?? "") == ip48Hash;
            }
            return false;
        }
    }
}
