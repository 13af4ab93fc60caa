using System;

namespace Torrira.Service.Configuration
{
    /// <summary>
    /// Names of directory-server page settings.
    /// </summary>
    public enum ConfigurationNames
    {
        ACUITY_SYNC_USERS
    }
}
