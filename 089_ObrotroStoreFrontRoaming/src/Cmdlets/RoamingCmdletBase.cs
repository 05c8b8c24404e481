/*
 * Shared base class for the roaming cmdlets. It gives each cmdlet a RoamingService that is either
 * passed in or looked up on first use and then cached for the rest of the command.
 */
using System;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFront.ConfigurationManager.Factory;
using System.Management.Automation;
using System.Linq;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFront.Roaming.Properties;
using System.Security.Cryptography;

namespace Obrotro.StoreFront.Roaming.Cmdlets
{
    /// <summary>Base class for all Roaming cmdlets</summary>
    public class RoamingCmdletBase : SDKCmdletBase
    {
        //cache the service so we only instantiate once per commandline.
        private RoamingService _roamingService;

        /// <summary>
        /// Service to be used in the cmdlet
        /// </summary>
        [Parameter(Position = 0, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The Roaming service")]
        [ValidateNotNullOrEmpty]
        public RoamingService RoamingService
        {
            get
            {
                // On first access, a factory is built for the default IIS site and the first
                // root-config feature is taken. First throws if there is no feature, and the
                // as-cast yields null if the feature is not a RoamingService, which raises the
                // not-found error.
                if (_roamingService == null)
                {
                    var factory = new RoamingServiceFactory(FrameworkManagement.GetDefaultIISSiteID());
                    _roamingService = FrameworkManagement.GetRootConfigBasedFeatures(factory).First() as RoamingService;
                    if (_roamingService == null)
                        throw new Exception(Resources.RoamingServiceNotFoundError);
                }
                return _roamingService;
            }
            set
            {
                _roamingService = value;
            }
        }
    }
}
