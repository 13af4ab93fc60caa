using System;

namespace Torrira.Service.Configuration
{
    /// <summary>
    /// The same settings under the Configuration namespace.
    /// </summary>
    public class ConfigService : Torrira.Service.ConfigService
    {
        private ConfigService()
        {
        }
    }
}
