/*
 * Builds the text of the resource-related log and error messages by filling format strings from
 * the Resources class with values from the caller. Each public method maps to one resource entry.
 * Most pass their arguments through string.Format in the order that entry expects, a few return
 * the entry as it is, and some first replace a null store name or id with "?". List arguments go
 * through ToArrayString, so a whole list fills a single placeholder as one bracketed,
 * comma-separated token. ResourcesLogger calls these methods and pairs each result with an event
 * code and a severity.
 */
using System.Configuration;
using System.Resources;

using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Properties;
using PublicAPI.WingAPI;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models
{
    public static class ResourcesLocaliser
    {
        public static string InvalidOrMissingConfigurationSection(string sectionName)
        {
            // string.Format renders a null sectionName as empty text, so the message is still
            // built rather than throwing.
            return string.Format(Resources.MissingOrInvalidConfigurationSection, sectionName);
        }

        public static string InvalidOrMissingConfigurationSectionEntry(string sectionName, string entryName)
        {
            // The section name fills {0} and the entry name fills {1}, in parameter order.
            return string.Format(Resources.MissingConfigurationSectionEntry, sectionName, entryName);
        }

        public static string InvalidOrMissingConfigurationElementAttribute(ConfigurationElement element, string attributeName)
        {
            // The element must be non-null because its ElementInformation is read directly.
            // ElementInformation supplies the configuration file path and the line where the
            // element was defined, so the message points at the exact place to edit.
            string filename = element.ElementInformation.Source;
            int lineNumber = element.ElementInformation.LineNumber;
            return string.Format(Resources.MissingConfigurationElementEntry, filename, lineNumber, attributeName);
        }

        public static string InvalidOrMissingSubscriptionsConfiguration()
        {
            // There are no arguments, so the entry is returned unformatted and any braces in it
            // stay literal.
            return Resources.MissingOrInvalidSubscriptionsConfiguration;
        }

        public static string UnauthenticatedStoreConfiguredWithNonSupportingDeliveryController(string storeName)
        {
            return string.Format(Resources.UnauthenticatedStoreNonSupportingFarm, storeName);
        }

        public static string MissingRouteDataTokens(string[] dataTokenNames)
        {
            // ToArrayString turns {"a","b"} into "[a, b]" and null into "[]", so the whole list
            // fills the single {0} slot.
            return string.Format(Resources.MissingRouteDataTokens, ToArrayString(dataTokenNames));
        }

        public static string MissingResourcesManagerEntry(string name)
        {
            return string.Format(Resources.MissingResourcesManagerEntry, name);
        }

        public static string MissingWingManagerEntry(string name)
        {
            return string.Format(Resources.MissingWingManagerEntry, name);
        }

        public static string NoGroupsSpecifiedForFarm(string farmName)
        {
            return string.Format(Resources.NoGroupsSpecifiedForFarm, farmName);
        }

        public static string ProblemAccessingDataSource(string providerName, string connectionString)
        {
            return string.Format(Resources.ProblemAccessingDataSource, providerName, connectionString);
        }

        public static string LaunchFailure(string resourceId, string location, string failureReason)
        {
            // failureReason is free text from the caller. ResourcesLogger passes an exception's
            // Message here.
            return string.Format(Resources.WingLaunchFailure, resourceId, location, failureReason);
        }
        public static string LaunchFailureStaClient(string resourceId)
        {
            return string.Format(Resources.WingLaunchFailureStaClient, resourceId);
        }

        public static string LaunchFailureXmlError(string resourceId, string location, string xmlErrorId)
        {
            return string.Format(Resources.WingLaunchFailureXmlError, resourceId, location, xmlErrorId);
        }

        public static string RequiredZoneFailedOrMissing(string resourceId, string resourceZoneIds)
        {
            // resourceZoneIds arrives as one preformatted string, unlike the methods that take an
            // array and bracket it.
            return string.Format(Resources.WingLaunchFailureZoneWarning, resourceId, resourceZoneIds);
        }

        public static string LaunchFailureDisabled(string resourceId)
        {
            return string.Format(Resources.WingLaunchDisabledResource, resourceId);
        }

        public static string LaunchFailureNotFound(string resourceId)
        {
            return string.Format(Resources.WingLaunchMissingResource, resourceId);
        }

        public static string LaunchFailureNoSslRelayAddress(string resourceId, string farmName)
        {
            return string.Format(Resources.WingLaunchFailureNoSslRelayAddress, resourceId, farmName);
        }

        public static string LaunchFailureLeasingMode(string resourceId, string farmName)
        {
            return string.Format(Resources.WingLaunchFailureLeasingMode, resourceId, farmName);
        }

        public static string ProblemCreatingSubscriptionManagerFactory()
        {
            return Resources.ProblemCreatingSubscriptionManagerFactory;
        }

        public static string SidsNotFoundForGroupsUsingActiveDirectory(string[] groupNames)
        {
            // The group names are collapsed into one bracketed token before formatting, the same
            // way as in MissingRouteDataTokens.
            return string.Format(Resources.SidsNotFoundForGroupsUsingAD, ToArrayString(groupNames));
        }

        public static string MissingSidsClaimInToken()
        {
            return Resources.MissingSidsClaimInToken;
        }

        public static string ConflictingAggregationGroups(string problemFarms)
        {
            return string.Format(Resources.ConflictingAggregationGroups, problemFarms);
        }

        public static string NoFarmsReturnedGroupSids()
        {
            return Resources.NoFarmsReturnedGroupSids;
        }

        public static string NoFarmsAvailable()
        {
            return Resources.NoFarmsAvailable;
        }

        public static string SidsNotFoundForGroup(string[] groupNames)
        {
            // This uses the same list formatting as the Active Directory variant but reads a
            // different resource entry.
            return string.Format(Resources.SidsNotFoundForGroups, ToArrayString(groupNames));
        }

        public static string MissingFarmGroupFilterFactory()
        {
            return Resources.MissingFarmGroupFilterFactory;
        }

        public static string MissingWingManager()
        {
            return Resources.MissingWingManager;
        }

        public static string WingNotLicensedForRequest()
        {
            return Resources.WingNotLicensedForRequest;
        }

        public static string MultipleResourcesForId(string id)
        {
            // A null id is shown as "?", so the log line shows that no id was given instead of
            // leaving a gap.
            return string.Format(Resources.MultipleResourcesForId, id ?? "?");
        }

        public static string MultipleSessionsForId(string sessionId)
        {
            return string.Format(Resources.MultipleSessionsForId, sessionId ?? "?");
        }

        public static string GatewayRequestedButNoneConfigured(
            string storeName,
            string xObrotroGateway)
        {
            // Only storeName gets the "?" default. A null xObrotroGateway is rendered as empty
            // text by string.Format.
            storeName = storeName ?? "?";
            return string.Format(Resources.GatewayRequestedButNoneConfigured, storeName, xObrotroGateway);
        }

        public static string InvalidXObrotroViaHeader(
            string storeName, 
            string remoteAddr, 
            string xObrotroVia, 
            string xObrotroGateway, 
            string xForwardedFor)
        {
            storeName = storeName ?? "?";
            // The five values fill {0} to {4} in parameter order. Only the store name is
            // defaulted.
            return string.Format(Resources.InvalidXObrotroViaHeader, storeName, remoteAddr,
                xObrotroVia, xObrotroGateway, xForwardedFor);
        }

        public static string LogTokenClaimsInconsistent(
            string storeName, 
            string[] gwNames, 
            string requestRemoteAddress, 
            string requestObrotroVia, 
            string requestObrotroGateway, 
            string requestForwardedFor, 
            string requestObrotroTrustCertRef,
            string tokenRemoteAddress, 
            string tokenObrotroVia, 
            string tokenObrotroGateway, 
            string tokenForwardedFor, 
            string tokenObrotroTrustCertRef)
        {
            storeName = storeName ?? "?";
            // There are twelve format arguments. {0} is the store, {1} is the bracketed gateway
            // names, {2} to {6} are the request's remote address, via, gateway, forwarded-for and
            // trust cert ref, and {7} to {11} are the same five fields from the token, so the two
            // sets can be compared side by side.
            return string.Format(Resources.TokenClaimsInconsistent, storeName, ToArrayString(gwNames),
                requestRemoteAddress, requestObrotroVia, requestObrotroGateway, requestForwardedFor, requestObrotroTrustCertRef,
                tokenRemoteAddress, tokenObrotroVia, tokenObrotroGateway, tokenForwardedFor, tokenObrotroTrustCertRef);
        }

        public static string GatewayIdentificationError(
            string storeName,
            string[] gatewayNames,
            string remoteAddr,
            string xObrotroVia,
            string xObrotroGateway,
            string xForwardedFor,
            string error)
        {
            storeName = storeName ?? "?";
            // There are seven arguments. The gateway names are collapsed into one bracketed token
            // at {1}, and the error text comes last at {6}.
            return string.Format(Resources.GatewayIdentificationError, storeName, ToArrayString(
                gatewayNames), remoteAddr, xObrotroVia, xObrotroGateway, xForwardedFor, error);
        }

        public static string OptimalGatewayForFarm_MultipleOptimalGatewaysFoundForFarm(string farmName)
        {
            return string.Format(Resources.OptimalGatewayForFarm_MultipleOptimalGatewaysFoundForFarm, farmName);
        }

        public static string OptimalGatewayForFarm_MultipleOptimalGatewaysFoundForZone(string zone)
        {
            return string.Format(Resources.OptimalGatewayForFarm_MultipleOptimalGatewaysFoundForZone, zone);
        }

        public static string OptimalGatewayForFarm_OptimalGatewayMustHaveAtLeastOneHostname(string gatewayName)
        {
            return string.Format(Resources.OptimalGatewayForFarm_OptimalGatewayMustHaveAtLeastOneHostname,
                gatewayName);
        }

        public static string OptimalGatewayForFarm_OptimalGatewayMustHaveAtLeastTwoStaURLs(string gatewayName)
        {
            return string.Format(Resources.OptimalGatewayForFarm_OptimalGatewayMustHaveAtLeastTwoStaURLs,
                gatewayName);
        }

        public static string InvalidClientDeviceInfo(string clientName, string deviceId, string sourceIp)
        {
            // The source IP is passed first, so it fills {0} even though it is the last parameter.
            // clientName and deviceId follow as {1} and {2}.
            return string.Format(Resources.InvalidClientDeviceInfo, sourceIp, clientName, deviceId);
        }

        private static string ToArrayString(string[] values)
        {
            // A null array is swapped for an empty one, which gives "[]". Null elements inside the
            // array are joined as empty text, so {"a", null} becomes "[a, ]".
            return "[" + string.Join(", ", values ?? new string[] { }) + "]";
        }
    }
}
