namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Properties {
    using System.Globalization;
    using System.Resources;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode()]
    public class Resources {
        
        private static System.Resources.ResourceManager resourceMan;
        
        private static System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("Obrotro.DeliveryServices.ResourcesCommon.Models.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Aggregation groups &apos;{0}&apos; and &apos;{1}&apos; are in conflict. These aggregation groups have the same Primary appGroup, but the active session limits of one is lower than secondary appGroup in the other..
        /// </summary>
        public static string ConflictingAggregationGroups {
            get {
                return ResourceManager.GetString("ConflictingAggregationGroups", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gateway identification not successful for: {0}. Error: {1}.
        /// </summary>
        public static string GatewayIdentificationError {
            get {
                return ResourceManager.GetString("GatewayIdentificationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;p&gt;One or more resources require routing through a gateway, however no gateways are configured.&lt;/p&gt;
        ///&lt;p&gt;No resources available.&lt;/p&gt;.
        /// </summary>
        public static string GatewayRequestedButNoneConfigured {
            get {
                return ResourceManager.GetString("GatewayRequestedButNoneConfigured", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cloud gateway service has invalid configuration.
        /// </summary>
        public static string GatewayService_CloudGatewayServiceInvalidConfiguration {
            get {
                return ResourceManager.GetString("GatewayService_CloudGatewayServiceInvalidConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cloud store configuration service returned m_eValidationResultCode{0} with the json {1}.
        /// </summary>
        public static string GatewayService_CloudStaServiceError {
            get {
                return ResourceManager.GetString("GatewayService_CloudStaServiceError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error Obtaining gateway configuration.
        /// </summary>
        public static string GatewayService_GetGatewayError {
            get {
                return ResourceManager.GetString("GatewayService_GetGatewayError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error Obtaining gateway configuration.
        /// </summary>
        public static string GatewayService_GetGatewayServiceError {
            get {
                return ResourceManager.GetString("GatewayService_GetGatewayServiceError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error Obtaining gateway configuration. Error -  Code :{0}  Type :{1}  Message {2}.
        /// </summary>
        public static string GatewayService_GetGatewayServiceExtendedError {
            get {
                return ResourceManager.GetString("GatewayService_GetGatewayServiceExtendedError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Certificate &apos;{0}&apos; cannot be used for signing.
        /// </summary>
        public static string IcaFileSigning_CertificateCannotBeUsedForSigning {
            get {
                return ResourceManager.GetString("IcaFileSigning_CertificateCannotBeUsedForSigning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Certificate &apos;{0}&apos; is not a valid certificate identifier.
        /// </summary>
        public static string IcaFileSigning_CertificateIdIsInvalid {
            get {
                return ResourceManager.GetString("IcaFileSigning_CertificateIdIsInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Certificate identifier is null or empty.
        /// </summary>
        public static string IcaFileSigning_CertificateIdIsNullOrEmpty {
            get {
                return ResourceManager.GetString("IcaFileSigning_CertificateIdIsNullOrEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Certificate &apos;{0}&apos; is expired.
        /// </summary>
        public static string IcaFileSigning_CertificateIsExpired {
            get {
                return ResourceManager.GetString("IcaFileSigning_CertificateIsExpired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hash algorithm &apos;{0}&apos; is not a valid hash algorithm.
        /// </summary>
        public static string IcaFileSigning_HashAlgorithmIsInvalid {
            get {
                return ResourceManager.GetString("IcaFileSigning_HashAlgorithmIsInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hash algorithm is null or empty.
        /// </summary>
        public static string IcaFileSigning_HashAlgorithmIsNullOrEmpty {
            get {
                return ResourceManager.GetString("IcaFileSigning_HashAlgorithmIsNullOrEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ICA file has not been signed.
        /// </summary>
        public static string IcaFileSigning_IcaFileHasNotBeenSigned {
            get {
                return ResourceManager.GetString("IcaFileSigning_IcaFileHasNotBeenSigned", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No private key has been found for certificate {0}.
        /// </summary>
        public static string IcaFileSigning_NoPrivateKeyFoundForCertificate {
            get {
                return ResourceManager.GetString("IcaFileSigning_NoPrivateKeyFoundForCertificate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid device information given.
        /// </summary>
        public static string InvalidClientDeviceInfo {
            get {
                return ResourceManager.GetString("InvalidClientDeviceInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid X-Obrotro-Via header: {0}Unable to identify a Gateway..
        /// </summary>
        public static string InvalidXObrotroViaHeader {
            get {
                return ResourceManager.GetString("InvalidXObrotroViaHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Missing child element collection item &apos;{0}&apos; in configuration section &apos;{1}&apos;. Check application web.config file.
        /// </summary>
        public static string MissingConfigurationElementEntry {
            get {
                return ResourceManager.GetString("MissingConfigurationElementEntry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Missing configuration section &apos;{0}&apos;. Check application web.config file.
        /// </summary>
        public static string MissingConfigurationSectionEntry {
            get {
                return ResourceManager.GetString("MissingConfigurationSectionEntry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Missing group filter factory.
        /// </summary>
        public static string MissingFarmGroupFilterFactory {
            get {
                return ResourceManager.GetString("MissingFarmGroupFilterFactory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot locate farm configuration section in web.config from application &apos;{0}&apos;.
        /// </summary>
        public static string MissingOrInvalidConfigurationSection {
            get {
                return ResourceManager.GetString("MissingOrInvalidConfigurationSection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Missing or invalid subscriptions configuration section.
        /// </summary>
        public static string MissingOrInvalidSubscriptionsConfiguration {
            get {
                return ResourceManager.GetString("MissingOrInvalidSubscriptionsConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Missing element &apos;resourcesManager&apos; in configuration section &apos;obrotro.deliveryservices/main&apos;. Check application web.config file.
        /// </summary>
        public static string MissingResourcesManagerEntry {
            get {
                return ResourceManager.GetString("MissingResourcesManagerEntry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Missing RouteData tokens.
        /// </summary>
        public static string MissingRouteDataTokens {
            get {
                return ResourceManager.GetString("MissingRouteDataTokens", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid user token. Anonymous access not allowed. Group Sids cannot be empty.
        /// </summary>
        public static string MissingSidsClaimInToken {
            get {
                return ResourceManager.GetString("MissingSidsClaimInToken", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot locate Wing.Manager in configuration section &apos;obrotro.deliveryservices/main&apos;. Check application web.config file.
        /// </summary>
        public static string MissingWingManager {
            get {
                return ResourceManager.GetString("MissingWingManager", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Missing element &apos;wing.manager&apos; in configuration section &apos;obrotro.deliveryservices/main&apos;. Check application web.config file.
        /// </summary>
        public static string MissingWingManagerEntry {
            get {
                return ResourceManager.GetString("MissingWingManagerEntry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Multiple resources found for id {0}.
        /// </summary>
        public static string MultipleResourcesForId {
            get {
                return ResourceManager.GetString("MultipleResourcesForId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Multiple sessions found for id {0}.
        /// </summary>
        public static string MultipleSessionsForId {
            get {
                return ResourceManager.GetString("MultipleSessionsForId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Multiple sources ({0}) found with name {1}.
        /// </summary>
        public static string MultipleSourcesFound {
            get {
                return ResourceManager.GetString("MultipleSourcesFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No resources available, cannot launch.
        /// </summary>
        public static string NoFarmsAvailable {
            get {
                return ResourceManager.GetString("NoFarmsAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There are no farms that are directly associated with the group sids &apos;{0}&apos;.
        /// </summary>
        public static string NoFarmsReturnedGroupSids {
            get {
                return ResourceManager.GetString("NoFarmsReturnedGroupSids", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Farm &apos;{0}&apos; does not have any specified groups..
        /// </summary>
        public static string NoGroupsSpecifiedForFarm {
            get {
                return ResourceManager.GetString("NoGroupsSpecifiedForFarm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OptimalGateway Farm lookup failed: Multiple OptimalGateways found for farm.
        /// </summary>
        public static string OptimalGatewayForFarm_MultipleOptimalGatewaysFoundForFarm {
            get {
                return ResourceManager.GetString("OptimalGatewayForFarm_MultipleOptimalGatewaysFoundForFarm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OptimalGateway zone lookup failed: Multiple OptimalGateways found for zone.
        /// </summary>
        public static string OptimalGatewayForFarm_MultipleOptimalGatewaysFoundForZone {
            get {
                return ResourceManager.GetString("OptimalGatewayForFarm_MultipleOptimalGatewaysFoundForZone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OptimalGateway definition incomplete: OptimalGateway must have at least one hostname.
        /// </summary>
        public static string OptimalGatewayForFarm_OptimalGatewayMustHaveAtLeastOneHostname {
            get {
                return ResourceManager.GetString("OptimalGatewayForFarm_OptimalGatewayMustHaveAtLeastOneHostname", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OptimalGateway definition incomplete: OptimalGateway must have at least two Secure Ticket Authority URLs.
        /// </summary>
        public static string OptimalGatewayForFarm_OptimalGatewayMustHaveAtLeastTwoStaURLs {
            get {
                return ResourceManager.GetString("OptimalGatewayForFarm_OptimalGatewayMustHaveAtLeastTwoStaURLs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem accessing the resource data source.
        /// </summary>
        public static string ProblemAccessingDataSource {
            get {
                return ResourceManager.GetString("ProblemAccessingDataSource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Problem creating the subscription manager factory.
        /// </summary>
        public static string ProblemCreatingSubscriptionManagerFactory {
            get {
                return ResourceManager.GetString("ProblemCreatingSubscriptionManagerFactory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No SIDs found for groups &apos;{0}&apos;.
        /// </summary>
        public static string SidsNotFoundForGroups {
            get {
                return ResourceManager.GetString("SidsNotFoundForGroups", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No SIDs returned in AD lookup for groups &apos;{0}&apos; for user &apos;{1}&apos; in delegated domain &apos;{2}&apos;. Check group and user exist in delegated domain..
        /// </summary>
        public static string SidsNotFoundForGroupsUsingAD {
            get {
                return ResourceManager.GetString("SidsNotFoundForGroupsUsingAD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot determine effective tenant.
        /// </summary>
        public static string TokenClaimsInconsistent {
            get {
                return ResourceManager.GetString("TokenClaimsInconsistent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The X-Obrotro-Via response header points to a Gateway but unable to locate corresponding Gateway in configuration..
        /// </summary>
        public static string UnableToLocateGatewayDespiteOfGatewayHeader {
            get {
                return ResourceManager.GetString("UnableToLocateGatewayDespiteOfGatewayHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An unauthenticated store is configured to use a Farm that will not support an anonymous user..
        /// </summary>
        public static string UnauthenticatedStoreNonSupportingFarm {
            get {
                return ResourceManager.GetString("UnauthenticatedStoreNonSupportingFarm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error Launching  - Disabled Resource {0}.
        /// </summary>
        public static string WingLaunchDisabledResource {
            get {
                return ResourceManager.GetString("WingLaunchDisabledResource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error Launching.
        /// </summary>
        public static string WingLaunchFailure {
            get {
                return ResourceManager.GetString("WingLaunchFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error Launching Resource. An active farm is unavailable.
        /// </summary>
        public static string WingLaunchFailureLeasingMode {
            get {
                return ResourceManager.GetString("WingLaunchFailureLeasingMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error Launching. Missing SSL relay address.
        /// </summary>
        public static string WingLaunchFailureNoSslRelayAddress {
            get {
                return ResourceManager.GetString("WingLaunchFailureNoSslRelayAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The STA client failed while performing launch setup. {0}.
        /// </summary>
        public static string WingLaunchFailureStaClient {
            get {
                return ResourceManager.GetString("WingLaunchFailureStaClient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error launching resource. Xml error encountered while parsing launch response data.
        /// </summary>
        public static string WingLaunchFailureXmlError {
            get {
                return ResourceManager.GetString("WingLaunchFailureXmlError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error launching resource. Zone preference and failover is disabled.
        /// </summary>
        public static string WingLaunchFailureZoneWarning {
            get {
                return ResourceManager.GetString("WingLaunchFailureZoneWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error Launching - Missing Resource {0}.
        /// </summary>
        public static string WingLaunchMissingResource {
            get {
                return ResourceManager.GetString("WingLaunchMissingResource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The request requires Wing to be licensed.
        /// </summary>
        public static string WingNotLicensedForRequest {
            get {
                return ResourceManager.GetString("WingNotLicensedForRequest", resourceCulture);
            }
        }
    }
}
