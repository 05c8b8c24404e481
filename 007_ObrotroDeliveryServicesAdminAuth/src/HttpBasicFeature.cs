/*
 * Static helper that recognizes the HTTP Basic protocol by its feature class id and checks or
 * installs the "Web-Basic-Auth" Windows feature. Protocol matching compares ids ordinally and
 * ignores case. The Windows feature service is resolved from the IoC container on first use and
 * then cached in a static field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.HttpBasicAuthenticationExtension
{
    public static class HttpBasicFeature
    {
        #region Fields

        public const string FeatureId = "c54191a8-7c7f-4655-80a2-bc2057d11e7e";
        public const string WindowsFeatureName = "Web-Basic-Auth";

        #endregion Fields

        #region Properties

        /// <summary>
        /// Backing field for the lazily resolved service; null until WindowsFeatureBL is first
        /// read.
        /// </summary>
        private static IWindowsFeatureBL WindowsFeatureBl;

        private static IWindowsFeatureBL WindowsFeatureBL
        {
            get
            {
                // After the first resolve, later reads reuse the cached instance.
                return WindowsFeatureBl ?? (WindowsFeatureBl = IoC.Resolve<IWindowsFeatureBL>());
            }
        }

        #endregion Properties

        #region Public Methods

        public static Boolean IsDeployed(IEnumerable<AuthenticationProtocol> deployedProtocols)
        {
            // Only presence matters here, so a deployed but disabled protocol still counts.
            return (deployedProtocols != null) && deployedProtocols.Any(IsHttpBasicProtocol);
            
        }

        public static Boolean IsDeployedAndEnabled(IEnumerable<AuthenticationProtocol> deployedProtocols)
        {
            if (deployedProtocols == null)
            {
                return false;
            }
            // Only the first matching entry decides: if it is disabled, the method returns false
            // even if a later matching entry is enabled.
            var httpBasicProtocol = deployedProtocols.FirstOrDefault(IsHttpBasicProtocol);
            return (httpBasicProtocol != null) && httpBasicProtocol.Enabled;
        }

        public static Boolean IsServerRoleEnabled()
        {
            return WindowsFeatureBL.IsFeatureInstalled(WindowsFeatureName);
        }

        public static FeatureOperationResult EnableServerRole()
        {
            return WindowsFeatureBL.AddFeature(WindowsFeatureName);
        }

        public static bool IsHttpBasicProtocol(AuthenticationProtocol protocol)
        {
            // A null protocol returns false. Case is ignored, so an id written in upper-case hex
            // still matches.
            return (protocol != null) && String.Compare(FeatureId, protocol.FeatureClassId, StringComparison.OrdinalIgnoreCase) == 0;
        }

        #endregion Public Methods
    }
}
