using System;
using System.Linq;
using System.Text;

namespace Torrira.Service.IntegrationService.Proxies
{
    public class Acuity4ProxyConfiguration
    {
        #region Properties

        public string ServiceUrl { get; private set; }
        public string APIKey { get; private set; }

        #endregion

        #region Ctors

        /// <summary>
        /// The key is read as A4SProxy_{CONTEXT}_APIKey with the context upper-cased, so "abc"
        /// reads A4SProxy_ABC_APIKey. A null or empty context, or an empty result for that key,
        /// falls back to the shared A4SProxy_APIKey.
        /// </summary>
        public Acuity4ProxyConfiguration(string context)
        {
            //1. load acuity4 service access url
            ServiceUrl = ConfigService.Instance.GetString("A4SProxy_ServiceUrl");

            //2. load proxy configuration from config file.
            if (!string.IsNullOrEmpty(context))
            {
                //a. load proxy configuration with context.
                APIKey = ConfigService.Instance.GetString($"A4SProxy_{context.ToUpper()}_APIKey");
            }
            //b. load proxy configuration without context.
            if (string.IsNullOrEmpty(APIKey))
            {
                APIKey = ConfigService.Instance.GetString($"A4SProxy_APIKey");
            }
        }

        #endregion

    }
}
