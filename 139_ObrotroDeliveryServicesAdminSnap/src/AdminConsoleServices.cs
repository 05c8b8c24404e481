/*
 * Names the services that refresh events can target, the control and page IDs for the
 * ReceiverForWeb area, and the IDs of its status messages. Extension methods on ServiceEventArgs
 * test whether an event targets one service. Each one returns false when the args are null.
 * Otherwise it compares ServiceName with the constant using string.Equals, which is ordinal and
 * case-sensitive. A "stores" event therefore does not match IsForStores.
 */
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces
{
    public static class AdminConsoleServices
    {
        /// <summary>
        /// These values must match ServiceEventArgs.ServiceName exactly, since the IsFor checks
        /// below compare without ignoring case.
        /// </summary>
        public const string AuthenticationServiceName = "Authentication";
        public const string BeaconsServiceName = "Beacons";
        public const string ClusterServiceName = "Cluster";
        public const string FirstTimeConfigurationServiceName = "FirstTimeConfiguration";
        public const string GatewaysServiceName = "Gateways";
        public const string ReceiverForWebServiceName = "ReceiverForWeb";
        public const string RoamingServiceName = "Roaming";
        public const string StoresServiceName = "Stores";

        // WebReceiver related control IDs.
        public const string GenerateSecurityKeysId = "GenerateSecurityKeys";
        /// <summary>
        /// IDs that identify ReceiverForWeb controls and settings pages. Only the value strings
        /// themselves are compared, so renaming a constant does not change the ID.
        /// </summary>
        public const string ConfigureReceiverForWebId = "ConfigureReceiverForWeb";
        public const string ManageAuthenticationMethodsId = "ManageAuthenticationMethods";
        public const string WebReceiverAuthenticationMethodsPageId = "WebReceiverAuthenticationMethodsPage";
        public const string WebReceiverWebsiteShortcutsPageId = "WebReceiverWebsiteShortcutsPage";
        public const string WebReceiverDeployObrotroReceiverPageId = "WebReceiverDeployObrotroReceiverPage";
        public const string WebReceiverSetReceiverExperiencePageId = "WebReceiverSetReceiverExperiencePage";
        public const string WebReceiverWebSessionTimeoutPageId = "WebReceiverWebSessionTimeoutPage";
        public const string WebReceiverWorkspaceControl = "WebReceiverWorkspaceControl";
        public const string WebReceiverClientInterfaceSettingId = "WebReceiverClientInterfaceSetting";
        public const string WebReceiverCategorySettingsId = "WebReceiverCategorySettings";
        public const string WebReceiverCustomizeAppearanceId = "WebReceiverCustomizeAppearance";
        public const string WebReceiverManageAppGroupsId = "WebReceiverManageAppGroups";
        public const string WebReceiverAdvancedSettingsPageId = "WebReceiverAdvancedSettingsPage";

        // WebReceiver Status messages ++
        public const string CertificateAboutToExpireStatusMessageId = "CertificateAboutToExpire";
        public const string CertificateExpiredStatusMessageId = "CertificateExpired";
        public const string UnableToDetermineCertificateStatusStatusMessageId = "UnableToDetermineCertificateStatus";
        public const string UsingHttpsStatusMessageId = "UsingHttps";
        public const string UsingHttpStatusMessageId = "UsingHttp";
        // WebReceiver Status messages --

        public static bool IsForAuthentication(this ServiceEventArgs args)
        {
            // The null check comes first, so null args return false. ServiceName must not be null,
            // because Equals is called on it. For example, ServiceName "Authentication" returns
            // true and "authentication" returns false.
            return args != null && args.ServiceName.Equals(AuthenticationServiceName);
        }

        public static bool IsForBeacons(this ServiceEventArgs args)
        {
            // The same pattern as IsForAuthentication, against "Beacons".
            return args != null && args.ServiceName.Equals(BeaconsServiceName);
        }

        public static bool IsForCluster(this ServiceEventArgs args)
        {
            // The same pattern, against "Cluster".
            return args != null && args.ServiceName.Equals(ClusterServiceName);
        }

        public static bool IsForFirstTimeConfiguration(this ServiceEventArgs args)
        {
            // The same pattern, against "FirstTimeConfiguration".
            return args != null && args.ServiceName.Equals(FirstTimeConfigurationServiceName);
        }

        public static bool IsForGateways(this ServiceEventArgs args)
        {
            // The same pattern, against "Gateways".
            return args != null && args.ServiceName.Equals(GatewaysServiceName);
        }

        public static bool IsForReceiverForWeb(this ServiceEventArgs args)
        {
            // The same pattern, against "ReceiverForWeb", the service that the WebReceiver IDs
            // above belong to.
            return args != null && args.ServiceName.Equals(ReceiverForWebServiceName);
        }

        public static bool IsForRoaming(this ServiceEventArgs args)
        {
            // The same pattern, against "Roaming".
            return args != null && args.ServiceName.Equals(RoamingServiceName);
        }

        public static bool IsForStores(this ServiceEventArgs args)
        {
            // The same pattern, against "Stores".
            return args != null && args.ServiceName.Equals(StoresServiceName);
        }
    }
}
