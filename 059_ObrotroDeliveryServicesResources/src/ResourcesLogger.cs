/*
 * Writes resource-related events to the shared Logger under category 2001, each with a fixed short
 * event code and a severity. Every public method first gets the message text, from
 * ResourcesLocaliser or, for the gateway-service errors, straight from Properties.Resources. It
 * then calls Logger.LogMessage with the code, the category, the severity, an optional exception
 * and that text. Most launch-failure events share event code 28 and go through a private helper,
 * so they differ only by message. The constants are grouped by comment into older codes, codes
 * with standard messages and codes for user feedback.
 */
using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using Obrotro.DeliveryServices.GatewayIdentification;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using PublicAPI.WingAPI;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models
{
    [LoggingConstantsClass]
    public static class ResourcesLogger
    {
        /// <summary>
        /// Category 2001, tagged "Resources", is passed with every message logged in this class, so
        /// all of these events are grouped under it.
        /// </summary>
        [LoggingCategory("Resources")]
        internal const short Category = 2001;

        // Other error codes (in use before introduction of standard codes)
        internal const short SidsNotFoundForGroupsCode = 1;
        internal const short NoFarmsReturnedGroupSidsCode = 2;

        // Error codes with standard messages
        internal const short NoGroupsSpecifiedForFarmCode = 3;
        internal const short SidsNotFoundForGroupsUsingAdCode = 4;
        internal const short NoFarmsAvailableCode = 5;
        internal const short MissingRouteDataTokensCode = 6;
        internal const short InvalidOrMissingConfigurationSectionCode = 7;
        internal const short InvalidOrMissingConfigurationSectionEntryCode = 8;
        internal const short InvalidOrMissingConfigurationElementEntryCode = 9;
        internal const short MissingResourcesManagerEntryCode = 10;
        internal const short MissingWingManagerEntryCode = 11;
        internal const short ProblemAccessingDataSourceCode = 12;
        internal const short MissingSidsClaimInTokenCode = 13;
        internal const short ProblemCreatingSubscriptionManagerFactoryCode = 14;
        internal const short InvalidOrMissingSubscriptionsConfigurationSectionCode = 15;
        internal const short MissingFarmGroupFilterFactoryCode = 16;
        internal const short MissingWingManagerCode = 17;
        internal const short MultipleResourcesForIdCode = 18;
        internal const short WingNotLicensedForRequestCode = 19;
        internal const short MultipleSessionsForIdCode = 20;
        /// <summary>
        /// The values jump from 20 to 23 and from 23 to 26. Before giving a new constant a value,
        /// check it against every code here so that no two events share one.
        /// </summary>
        internal const short GatewayClaimsInconsistentIdCode = 23;
        internal const short ConflictingAggregationsCode = 26;
        internal const short InvalidClientDeviceInfoCode = 27;
        internal const short WingLaunchFailureCode = 28;
        internal const short WingLaunchFailureNoSslRelayAddressCode = 29;
        internal const short MultipleOptimalGatewaysFoundForFarmIdCode = 30;
        internal const short OptimalGatewayMustHaveAtLeastOneHostnameIdCode = 31;
        internal const short OptimalGatewayMustHaveAtLeastTwoStaURLsIdCode = 32;
        /// <summary>
        /// This constant has the same name as the ResourcesLocaliser method. Inside this class the
        /// bare name means the constant value 33.
        /// </summary>
        internal const short UnauthenticatedStoreConfiguredWithNonSupportingDeliveryController = 33;
        internal const short MultipleOptimalGatewaysFoundForZoneIdCode = 34;

        // Error codes for user feedback
        internal const short CloudGatewayServiceInvalidConfigurationId = 40;
        internal const short GetGatewayServiceErrorId = 41;
        internal const short CloudStaServiceErrorId = 42;
        internal const short RequiredZoneFailedOrMissingWarningId = 43;

        public static void LogInvalidOrMissingConfigurationSectionError(string sectionName)
        {
            string errorMessage = ResourcesLocaliser.InvalidOrMissingConfigurationSection(sectionName);
            // The event is logged as an Error with no exception attached, and the section name
            // appears only in the message text.
            Logger.LogMessage(InvalidOrMissingConfigurationSectionCode, Category, Obrotro.DeliveryServices.Logging.Common.MessageType.Error, errorMessage);
        }

        public static void LogInvalidOrMissingConfigurationSectionEntryError(string sectionName, string entryName)
        {
            string errorMessage = ResourcesLocaliser.InvalidOrMissingConfigurationSectionEntry(sectionName, entryName);
            Logger.LogMessage(InvalidOrMissingConfigurationSectionEntryCode, Category, Obrotro.DeliveryServices.Logging.Common.MessageType.Error, errorMessage);
        }

        public static void LogInvalidOrMissingConfigurationElementAttributeError(ConfigurationElement element, string attributeName)
        {
            string errorMessage = ResourcesLocaliser.InvalidOrMissingConfigurationElementAttribute(element, attributeName);
            Logger.LogMessage(InvalidOrMissingConfigurationElementEntryCode, Category, Obrotro.DeliveryServices.Logging.Common.MessageType.Error, errorMessage);
        }

        public static void LogUnauthenticatedStoreConfiguredWithNonSupportingDeliveryController(string storeName)
        {
            string errorMessage = ResourcesLocaliser.UnauthenticatedStoreConfiguredWithNonSupportingDeliveryController(storeName);
            // The bare identifier here is the code constant 33, not a method.
            Logger.LogMessage(UnauthenticatedStoreConfiguredWithNonSupportingDeliveryController, Category, Obrotro.DeliveryServices.Logging.Common.MessageType.Error, errorMessage);
        }

        public static void LogInvalidOrMissingSubscriptionsConfiguration()
        {
            string errorMessage = ResourcesLocaliser.InvalidOrMissingSubscriptionsConfiguration();
            Logger.LogMessage(InvalidOrMissingSubscriptionsConfigurationSectionCode, Category, Obrotro.DeliveryServices.Logging.Common.MessageType.Error, errorMessage);
        }

        /// <summary>
        /// Because of params, callers can list names one by one. Calling with no names gives an
        /// empty array, and an explicit null also ends up as "[]" in the message.
        /// </summary>
        public static void LogMissingRouteDataTokensError(params string[] dataTokenNames)
        {
            string errorMessage = ResourcesLocaliser.MissingRouteDataTokens(dataTokenNames);
            Logger.LogMessage(MissingRouteDataTokensCode, Category, Obrotro.DeliveryServices.Logging.Common.MessageType.Error, errorMessage);
        }

        public static void LogMissingResourcesManagerEntryError(string name)
        {
            string errorMessage = ResourcesLocaliser.MissingResourcesManagerEntry(name);
            Logger.LogMessage(MissingResourcesManagerEntryCode, Category, Obrotro.DeliveryServices.Logging.Common.MessageType.Error, errorMessage);
        }

        public static void LogMissingWingManagerError(string name)
        {
            string errorMessage = ResourcesLocaliser.MissingWingManagerEntry(name);
            Logger.LogMessage(MissingWingManagerEntryCode, Category, Obrotro.DeliveryServices.Logging.Common.MessageType.Error, errorMessage);
        }

        public static void LogNoGroupsSpecifiedForFarmWarning(string farmName)
        {
            string warning = ResourcesLocaliser.NoGroupsSpecifiedForFarm(farmName);
            // This is logged at Warning severity, unlike the configuration errors above, which use
            // Error.
            Logger.LogMessage(NoGroupsSpecifiedForFarmCode, Category, Obrotro.DeliveryServices.Logging.Common.MessageType.Warning, warning);
        }

        public static void LogMissingFarmGroupFilterFactory()
        {
            string warning = ResourcesLocaliser.MissingFarmGroupFilterFactory();
            Logger.LogMessage(MissingFarmGroupFilterFactoryCode, Category,
                Obrotro.DeliveryServices.Logging.Common.MessageType.Warning, warning);
        }

        public static void LogMissingWingManager()
        {
            string warning = ResourcesLocaliser.MissingWingManager();
            Logger.LogMessage(MissingWingManagerCode, Category,
                Obrotro.DeliveryServices.Logging.Common.MessageType.Warning, warning);
        }

        public static void LogWingNotLicensedForRequest()
        {
            string warning = ResourcesLocaliser.WingNotLicensedForRequest();
            Logger.LogMessage(WingNotLicensedForRequestCode, Category,
                Obrotro.DeliveryServices.Logging.Common.MessageType.Warning, warning);
        }

        public static void LogWingLaunchFailureStaClient(string resourceId)
        {
            string warning = ResourcesLocaliser.LaunchFailureStaClient(resourceId);
            // Passing null as the first of two arguments selects the private (Exception, string)
            // overload, because the public overload takes three arguments. The result is a code 28
            // Warning with no exception attached.
            LogWingLaunchFailure(null, warning);
        }


        public static void LogWingLaunchFailureXmlError(string resourceId, string requestUrl, string xmlErrorId)
        {
            // A null requestUrl is shown as "??" in the message.
            string warning = ResourcesLocaliser.LaunchFailureXmlError(resourceId, requestUrl ?? "??", xmlErrorId);
            LogWingLaunchFailure(null, warning);
        }

        public static void LogWingLaunchFailure(string resourceId, string requestUrl, Exception exception)
        {
            // exception.Message is read directly, so exception must be non-null. The same
            // exception is also attached to the log entry through the helper.
            string warning = ResourcesLocaliser.LaunchFailure(resourceId, requestUrl ?? "??", exception.Message);
            LogWingLaunchFailure(exception, warning);
        }

        public static void LogWingLaunchDisabled(string resourceId)
        {
            string warning = ResourcesLocaliser.LaunchFailureDisabled(resourceId);
            LogWingLaunchFailure(null, warning);
        }

        public static void LogWingLaunchFailureLeasingMode(string resourceId, string farmName)
        {
            string warning = ResourcesLocaliser.LaunchFailureLeasingMode(resourceId, farmName);
            // This logs code 28 at Warning directly, with no exception argument, which gives the
            // same code and severity as the helper.
            Logger.LogMessage(WingLaunchFailureCode, Category, MessageType.Warning, warning);
        }

        public static void LogWingLaunchNotFound(string resourceId)
        {
            string warning = ResourcesLocaliser.LaunchFailureNotFound(resourceId);
            LogWingLaunchFailure(null, warning);
        }

        private static void LogWingLaunchFailure(Exception exception, string message)
        {
            // This is the shared sink for launch failures, with fixed code 28 and Warning
            // severity. exception may be null, and the callers above pass null when there is none.
            Logger.LogMessage(WingLaunchFailureCode, Category, MessageType.Warning, exception, message);
        }

        public static void LogWingLaunchFailureNoSslRelayAddress(string resourceId, string farmName)
        {
            string warning = ResourcesLocaliser.LaunchFailureNoSslRelayAddress(resourceId, farmName);
            // This uses its own code 29 at Error severity, unlike the code 28 launch warnings.
            Logger.LogMessage(WingLaunchFailureNoSslRelayAddressCode, Category, Obrotro.DeliveryServices.Logging.Common.MessageType.Error, warning);
        }

        public static void LogProblemAccessingDataSourceWarning(string providerName, string connectionString, Exception exception)
        {
            string warning = ResourcesLocaliser.ProblemAccessingDataSource(providerName, connectionString);
            Logger.LogMessage(ProblemAccessingDataSourceCode, Category, Obrotro.DeliveryServices.Logging.Common.MessageType.Warning, warning);
        }

        public static void LogSubscriptionManagerFactoryCreationFailure(Exception exception)
        {
            string errorText = ResourcesLocaliser.ProblemCreatingSubscriptionManagerFactory();
            // The exception is attached to the entry. The message itself is a fixed resource
            // string with no arguments.
            Logger.LogMessage(ProblemCreatingSubscriptionManagerFactoryCode, Category, Obrotro.DeliveryServices.Logging.Common.MessageType.Error, exception, errorText);
        }

        public static void LogNoFarmsAvailableError(Exception exception)
        {
            string errorText = ResourcesLocaliser.NoFarmsAvailable();
            // The error text takes no arguments, so the attached exception is the only detail on
            // why no farms were available.
            Logger.LogMessage(NoFarmsAvailableCode, Category, Obrotro.DeliveryServices.Logging.Common.MessageType.Error, exception, errorText);
        }

        public static void LogWingLaunchFailureZoneWarning(Exception exception, string resouceId, string resourceZoneIds)
        {
            string message = ResourcesLocaliser.RequiredZoneFailedOrMissing(resouceId, resourceZoneIds);
            // This uses user-feedback code 43 rather than launch-failure code 28, and it attaches
            // the exception.
            Logger.LogMessage(RequiredZoneFailedOrMissingWarningId, Category, MessageType.Warning, exception, message);
        }

        public static void LogSidsNotFoundForGroupsWarning(params string[] groupNames)
        {
            // Code 1 at Warning severity, unlike the Active Directory variant below, which uses
            // code 4 at Error.
            string warning = ResourcesLocaliser.SidsNotFoundForGroup(groupNames);
            Logger.LogMessage(SidsNotFoundForGroupsCode, Category,
                Obrotro.DeliveryServices.Logging.Common.MessageType.Warning, warning);
        }

        public static void LogNoFarmsReturnedGroupSidsError(Exception exception)
        {
            string errorText = ResourcesLocaliser.NoFarmsReturnedGroupSids();
            // The attached exception carries the failure detail, and the text is a fixed resource
            // string.
            Logger.LogMessage(NoFarmsReturnedGroupSidsCode, Category,
                Obrotro.DeliveryServices.Logging.Common.MessageType.Error, exception, errorText);
        }

        public static void LogMissingSidsClaimInTokenError()
        {
            string errorText = ResourcesLocaliser.MissingSidsClaimInToken();
            Logger.LogMessage(MissingSidsClaimInTokenCode, Category,
                Obrotro.DeliveryServices.Logging.Common.MessageType.Error, errorText);
        }

        public static void LogSidsNotFoundForGroupsUsingActiveDirectoryError(params string[] groupNames)
        {
            // This uses the same list formatting as LogSidsNotFoundForGroupsWarning but a
            // different resource entry, code 4 and Error severity.
            string errorText = ResourcesLocaliser.SidsNotFoundForGroupsUsingActiveDirectory(groupNames);
            Logger.LogMessage(SidsNotFoundForGroupsUsingAdCode, Category,
                Obrotro.DeliveryServices.Logging.Common.MessageType.Error, errorText);
        }

        public static void LogMultipleResourcesForId(string id)
        {
            // A null id is shown as "?" by the localiser, and the event is logged as a Warning
            // under code 18.
            string message = ResourcesLocaliser.MultipleResourcesForId(id);
            Logger.LogMessage(MultipleResourcesForIdCode, Category,
                Obrotro.DeliveryServices.Logging.Common.MessageType.Warning, message);
        }

        public static void LogInvalidClientDeviceInfo(DeviceInfoException deviceInfoException)
        {
            // deviceInfoException must be non-null. Its client name, device id and source IP are
            // read here, and the localiser reorders them so that the IP comes first in the
            // message.
            var errorText = ResourcesLocaliser.InvalidClientDeviceInfo(deviceInfoException.ClientName,
                deviceInfoException.DeviceId, deviceInfoException.SourceIPAddress);
            Logger.LogMessage(InvalidClientDeviceInfoCode, Category, MessageType.Error, errorText);
        }

        public static void LogMultipleSessionsForId(string sessionId)
        {
            string message = ResourcesLocaliser.MultipleSessionsForId(sessionId);
            // A null sessionId is shown as "?" by the localiser, and the event is logged as a
            // Warning under code 20.
            Logger.LogMessage(MultipleSessionsForIdCode, Category,
                Obrotro.DeliveryServices.Logging.Common.MessageType.Warning, message);
        }

        public static void LogTokenClaimsInconsistent(
            string storeName, string[] gwNames,
            GatewayContext requestContext, GatewayContext tokenContext)
        {
            // Each selector returns null for a null context, so either context may be missing. The
            // matching fields then come out empty through string.Format.
            Func<GatewayContext, string> remoteAddress = ctx => ctx == null ? null : ctx.RemoteAddress;
            Func<GatewayContext, string> obrotroVia = ctx => ctx == null ? null : ctx.ObrotroVia;
            Func<GatewayContext, string> obrotroGateway = ctx => ctx == null ? null : ctx.ObrotroGateway;
            Func<GatewayContext, string> forwardedFor = ctx => ctx == null ? null : ctx.ForwardedFor;
            Func<GatewayContext, string> trustCertRef = ctx => ctx == null ? null : ctx.ObrotroTrustCertRef;

            // The five request values are passed before the five token values, in the same field
            // order in each set, to match the localiser's parameter list.
            string s = ResourcesLocaliser.LogTokenClaimsInconsistent(
                storeName, gwNames,
                remoteAddress(requestContext),
                obrotroVia(requestContext),
                obrotroGateway(requestContext),
                forwardedFor(requestContext),
                trustCertRef(requestContext),
                remoteAddress(tokenContext),
                obrotroVia(tokenContext),
                obrotroGateway(tokenContext),
                forwardedFor(tokenContext),
                trustCertRef(tokenContext));
            // The mismatch is logged as a Warning under code 23.
            Logger.LogMessage(GatewayClaimsInconsistentIdCode, Category,
                Obrotro.DeliveryServices.Logging.Common.MessageType.Warning, s);
        }

        public static void LogMultipleOptimalGatewaysFoundForFarm(string farmName)
        {
            // Each of the four optimal-gateway checks has its own code (30, 34, 31 and 32), all at
            // Error severity.
            var errorText = ResourcesLocaliser.OptimalGatewayForFarm_MultipleOptimalGatewaysFoundForFarm(farmName);
            Logger.LogMessage(MultipleOptimalGatewaysFoundForFarmIdCode, Category, MessageType.Error, errorText);
        }

        public static void LogMultipleOptimalGatewaysFoundForZone(string zone)
        {
            var errorText = ResourcesLocaliser.OptimalGatewayForFarm_MultipleOptimalGatewaysFoundForZone(zone);
            Logger.LogMessage(MultipleOptimalGatewaysFoundForZoneIdCode, Category, MessageType.Error, errorText);
        }

        public static void LogOptimalGatewayMustHaveAtLeastOneHostname(string gatewayName)
        {
            var errorText = ResourcesLocaliser.OptimalGatewayForFarm_OptimalGatewayMustHaveAtLeastOneHostname(gatewayName);
            Logger.LogMessage(OptimalGatewayMustHaveAtLeastOneHostnameIdCode, Category, MessageType.Error, errorText);
        }

        public static void LogOptimalGatewayMustHaveAtLeastTwoStaURLs(string gatewayName)
        {
            var errorText = ResourcesLocaliser.OptimalGatewayForFarm_OptimalGatewayMustHaveAtLeastTwoStaURLs(gatewayName);
            Logger.LogMessage(OptimalGatewayMustHaveAtLeastTwoStaURLsIdCode, Category, MessageType.Error, errorText);
        }

        public static void LogInvalidCloudGatewayServiceConfiguration(Exception exception)
        {
            // The message is taken straight from Resources with no formatting, and the exception
            // is attached separately.
            var message = Properties.Resources.GatewayService_CloudGatewayServiceInvalidConfiguration;
            Logger.LogMessage(CloudGatewayServiceInvalidConfigurationId, Category, MessageType.Error, exception, message);
        }

        public static void LogGetGatewayServiceError(string url, string customerId, string zoneId, Exception exception)
        {
            // The exception is passed as the fourth format argument. Where the entry uses {3}, the
            // exception's ToString text (type, message and stack trace) appears in the message,
            // while the object is also attached to the entry. A null exception formats as empty
            // text.
            string message = string.Format(Properties.Resources.GatewayService_GetGatewayServiceError, url, customerId,
                zoneId, exception);
            Logger.LogMessage(GetGatewayServiceErrorId, Category, MessageType.Error, exception, message);
        }

        public static void LogGetGatewayServiceError(string url, string customerId, string zoneId, string product,
            string restrictPops, Exception exception)
        {
            // This overload adds product and restrictPops and uses a separate, extended resource
            // entry. The exception becomes the sixth argument, {5}.
            string message = string.Format(Properties.Resources.GatewayService_GetGatewayServiceExtendedError, url,
                customerId, zoneId, product, restrictPops, exception);
            Logger.LogMessage(GetGatewayServiceErrorId, Category, MessageType.Error, exception, message);
        }

        public static void LogGetGatewayError(string url, string customerId, string zoneId, Exception exception)
        {
            // This uses the same code 41 as the gateway-service errors but a different resource
            // entry, so only the message text tells the two cases apart.
            string message = string.Format(Properties.Resources.GatewayService_GetGatewayError, url, customerId, zoneId,
                exception);
            Logger.LogMessage(GetGatewayServiceErrorId, Category, MessageType.Error, exception, message);
        }

        public static void LogCloudStaServiceError(string url, Exception exception)
        {
            // Only the URL is formatted into the message. The exception is attached to the entry,
            // not embedded in the text.
            string message = string.Format(Properties.Resources.GatewayService_CloudStaServiceError, url);
            Logger.LogMessage(CloudStaServiceErrorId, Category, MessageType.Error, exception, message);
        }
    }
}
