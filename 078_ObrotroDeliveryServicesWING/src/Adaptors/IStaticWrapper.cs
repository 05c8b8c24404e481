using com.obrotro.wi.config;
using com.obrotro.wing;
using com.obrotro.wing.config;
using com.obrotro.wing.core;

namespace Obrotro.DeliveryServices.WING.Adaptors
{
    /// <summary>
    /// Represents the base interface to a WING 5.3 website store.  Minimally contains the set of farms
    /// and engine known to the WING store
    /// </summary>
    public interface IStaticWrapper
    {
        /// <summary>
        /// Gets the IProvider array describing the known WING Mps farms.  These are used to find out the set of
        /// almost all functional resources available from the choosen farm.
        /// </summary>
        ISource[] Farms { get; }

        /// <summary>
        /// Gets the WING 5.3 engine for processing calls
        /// </summary>
        IProvider Engine { get; }

        /// <summary>
        /// Gets the WING 5.3 configuration
        /// </summary>
        com.obrotro.wing.config.Configuration Configuration { get; }

        /// <summary>
        /// Gets App Access Method Configuration
        /// </summary>
        AppAccessMethodConfiguration AppAccessMethodConfiguration { get; }

        /// <summary>
        /// Gets various authentication settings
        /// </summary>
        WingAuthenticationConfiguration AuthenticationConfiguration { get; }

        /// <summary>
        /// Gets the WING 5.3 static environment implementation.
        /// </summary>
        StaticEnvironmentAdaptor StaticEnvironmentAdaptor { get; }
    }
}
