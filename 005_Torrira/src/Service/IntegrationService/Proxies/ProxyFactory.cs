/*
 * Builds service proxies by type and context, caching them in a static concurrent dictionary keyed
 * by both.
 */
using System.Collections.Concurrent;

namespace Torrira.Service.IntegrationService.Proxies
{
    public class ProxyFactory
    {
        #region Inner classes

        /// <summary>
        /// Struct with default value equality, so two keys match when both ProxyType and Context
        /// are equal.
        /// </summary>
        public struct ProxyCacheKey
        {
            #region Properties

            public ProxyType ProxyType { get; set; }

            public string Context { get; set; }

            #endregion
        }

        #endregion

        #region Fields

        public static ConcurrentDictionary<ProxyCacheKey, IProxy> proxyCache = new ConcurrentDictionary<ProxyCacheKey, IProxy>();

        #endregion

        #region Methods

        public static IProxy Create(ProxyType proxyType, string context)
        {
            // A null or empty context skips the cache and builds a new proxy on every call;
            // otherwise GetOrAdd returns the cached proxy, though under contention its factory may
            // run more than once with only one result kept.
            var serviceProxy = string.IsNullOrEmpty(context) ? CreateProxy(proxyType, context) : proxyCache.GetOrAdd(new ProxyCacheKey { ProxyType = proxyType, Context = context }, type => CreateProxy(type.ProxyType, type.Context));

            return serviceProxy;
        }

        private static IProxy CreateProxy(ProxyType proxyType, string context)
        {
            if (proxyType == ProxyType.Acuity4)
            {
                return CreateAcuity4Proxy(context);
            }
            // Any proxy type other than Acuity4 yields null.
            return null;
        }

        private static IProxy CreateAcuity4Proxy(string context)
        {
            return new Acuity4Proxy(new Acuity4ProxyConfiguration(context));
        }

        #endregion
    }
}
