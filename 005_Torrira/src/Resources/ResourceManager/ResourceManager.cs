using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Torrira.Common.Sql;

namespace Torrira.Resources.ResourceManager
{
    /// <summary>
    /// Translates the ##Key## tokens of the business layer's texts into a language ("en",
    /// "fr", ...). The strings are the resources of this class (ResourceManager.resx and its
    /// language variants); a key without a translation is returned as it was given.
    /// </summary>
    [Serializable]
    public class ResourceManager
    {
        private static readonly Regex m_token = new Regex("##([A-Za-z0-9_]+)##");
        [NonSerialized]
        private System.Resources.ResourceManager m_strings;

        /// <summary>
        /// The strings ship with the assembly; the SQL server is not read for them.
        /// </summary>
        public ResourceManager(ISqlServer _sqlServer)
        {
        }

        /// <summary>
        /// The translation of one key, given with or without its ## marks.
        /// </summary>
        public string GetResource(string _key, string _language)
        {
            string key = _key.Trim('#');
            if (m_strings == null)
                m_strings = new System.Resources.ResourceManager(typeof(ResourceManager));
            return m_strings.GetString(key, GetCulture(_language)) ?? _key;
        }

        /// <summary>
        /// The text with each ##Key## token replaced by its translation.
        /// </summary>
        public string GetStringTranslated(string _text, string _language)
        {
            if (string.IsNullOrEmpty(_text))
                return _text;
            return m_token.Replace(_text, delegate(Match _match) { return GetResource(_match.Value, _language); });
        }

        private static CultureInfo GetCulture(string _language)
        {
            try
            {
                return CultureInfo.GetCultureInfo(_language ?? "");
            }
            catch (CultureNotFoundException)
            {
                return CultureInfo.InvariantCulture;
            }
        }
    }
}
