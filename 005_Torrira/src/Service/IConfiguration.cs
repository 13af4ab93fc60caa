using System;

namespace Torrira.Service
{
    /// <summary>
    /// Application settings read by key, with the caller's default.
    /// </summary>
    public interface IConfiguration
    {
        int GetInt(string _key, int _default);
        string GetString(string _key, string _default);
    }
}
