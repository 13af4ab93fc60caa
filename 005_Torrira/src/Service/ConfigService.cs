/*
 * Reads the host's appSettings through typed getters that fall back to the caller's default. A
 * single shared instance is reached through Instance, and the protected constructor lets the
 * subclass in the Configuration namespace reuse all of the getters.
 */
using System;
using System.Configuration;

namespace Torrira.Service
{
    /// <summary>
    /// The application's settings: the appSettings of the host's .config file. A missing or
    /// unreadable value gives the caller's default.
    /// </summary>
    public class ConfigService : IConfiguration
    {
        private static readonly ConfigService m_instance = new ConfigService();

        protected ConfigService()
        {
        }

        public static ConfigService Instance
        {
            get { return m_instance; }
        }

        public string GetString(string _key)
        {
            return GetString(_key, null);
        }

        public string GetString(string _key, string _default)
        {
            return ConfigurationManager.AppSettings[_key] ?? _default;
        }

        public int GetInt(string _key, int _default)
        {
            int value;
            // A missing key gives null from GetString, and TryParse rejects both null and
            // non-numeric text, so either case returns _default; "12" gives 12, while "12a" or an
            // absent key gives _default.
            return int.TryParse(GetString(_key), out value) ? value : _default;
        }

        public bool GetBoolean(string _key)
        {
            return GetBoolean(_key, false);
        }

        public bool GetBoolean(string _key, bool _default)
        {
            bool value;
            return bool.TryParse(GetString(_key), out value) ? value : _default;
        }
    }
}
