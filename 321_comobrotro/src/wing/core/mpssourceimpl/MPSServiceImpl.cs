using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.CoreUtilities;
using PublicAPI.coreapi;
using com.obrotro.wing.config;
using com.obrotro.wing.core.mpssource;

namespace com.obrotro.wing.core.mpssourceimpl
{
    /// <summary>
    /// Holds one farm service's connection settings and a cached capability list.
    /// </summary>
    public class MPSServiceImpl : MPSService, ILeasingReporter
    {
        /// <summary>
        ///     How long the capabilities are cached for a service instance.
        /// </summary>
        private readonly TimedSingleCache<List<MPSServiceCapabilityType>> capabilitiesCache = new TimedSingleCache<List<MPSServiceCapabilityType>>(5.Minutes());

        public MPSServiceImpl(MPSConnectionConfig connectionConfig)
        {
            // The connection config is required because ToString and LeasingServiceAddress both
            // read it.
            if (connectionConfig == null)
            {
                throw new ArgumentNullException("connectionConfig");
            }
            ConnectionConfig = connectionConfig;
        }

        public MPSConnectionConfig ConnectionConfig { get; private set; }

        public List<string> ZoneIds { get; set; }

        public bool InCloudOutageMode { get; set; }

        /// <summary>
        ///     Gets the capabilities. The returned list must be cached; will not be called for each request where
        ///     capabilities are required.
        /// </summary>
        /// <param name="creator">The delegate which will return the capabilities (if cached value is null).</param>
        /// <returns></returns>
        public List<MPSServiceCapabilityType> GetCapabilities(Func<List<MPSServiceCapabilityType>> creator)
        {
            // The creator runs only when no unexpired cached value exists.
            return capabilitiesCache.GetOrCreate(creator);
        }

        /// <summary>
        ///     Gets the cached capabilities.
        /// </summary>
        public List<MPSServiceCapabilityType> Capabilities
        {
            get
            {
                // Reading before GetCapabilities has filled the cache, or after it expires, throws
                // instead of returning null.
                var cachedCapabilities = capabilitiesCache.Get();
                if (cachedCapabilities == null)
                {
                    throw new InvalidOperationException("Capability list not initialized");
                }
                return cachedCapabilities;
            }
        }

        public override string ToString()
        {
            return String.Format("Service:{0}", ConnectionConfig);
        }

        public String LeasingServiceAddress
        {
            get { return ConnectionConfig.GetFriendlyLocationString(); }
        }
    }
}
