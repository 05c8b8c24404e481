/*
 * Builds localised log and error messages by filling resource format strings with farm, server,
 * user and request details. Most methods replace a null farm name, server name or address with "?"
 * before formatting, while others pass their arguments through unchanged. The two parameterless
 * methods return the resource text unformatted.
 */
using Private.Properties;

namespace com.obrotro.wing.core.mpssourceimpl
{
    public static class MPSSourceLocaliser
    {
        public static string GetInvalidFarmConfigMessage(string farmName)
        {
            return string.Format(MPSSourceImplResources.MPSFarmFacade_Config_Log_InvalidFarmConfig, farmName ?? "?");
        }

        public static string GetAllXmlServicesFailedMessage(string farmName)
        {
            return string.Format(MPSSourceImplResources.MPSFarmFacade_XMLService_Log_AllXMLServicesFailed, farmName ?? "?");
        }

        public static string GetNoXmlServicesContactedMessage(string farmName)
        {
            return string.Format(MPSSourceImplResources.MPSFarmFacade_XMLService_Log_NoXMLServicesContacted, farmName ?? "?");
        }

        public static string GetAllXmlServicesFailedLeasingMessage(string farmName)
        {
            return string.Format(MPSSourceImplResources.MPSFarmFacade_XMLService_Log_AllXMLServicesFailedLeasing, farmName ?? "?");
        }

        /// <summary>
        /// Picks between two resource formats. A non-empty detailsMessage selects the
        /// three-argument format, while a null or empty one uses the two-argument format without
        /// details. Null farm and server names become "?" in both cases.
        /// </summary>
        public static string GetXmlServiceFailedHealthCheckMessage(string farmName, string serverName, string detailsMessage = null)
        {
            farmName = farmName ?? "?";
            serverName = serverName ?? "?";

            if (!string.IsNullOrEmpty(detailsMessage))
            {
                return string.Format(MPSSourceImplResources.MPSFarmFacade_XMLService_Log_XMLServiceFailedHealthCheckWithDetails, farmName, serverName, detailsMessage);
            }
            else
            {
                return string.Format(MPSSourceImplResources.MPSFarmFacade_XMLService_Log_XMLServiceFailedHealthCheck, farmName, serverName);
            }
        }

        public static string GetXmlServicePassedHealthCheckMessage(string farmName, string serverName)
        {
            return string.Format(MPSSourceImplResources.MPSFarmFacade_XMLService_Log_XMLServicePassedHealthCheck, farmName ?? "?", serverName ?? "?");
        }

        public static string GetLoginLicenseFailed(string userName)
        {
            // userName gets no "?" substitution, and string.Format renders a null argument as an
            // empty string.
            return string.Format(MPSSourceImplResources.MPSFarmFacade_XMLService_Log_LogInLicenseError, userName);
        }

        /// <summary>
        /// Both counts are formatted as given. For example, 3 and 10 fill the two placeholders with
        /// 3 and 10, with no check that badApps is at most totalApps.
        /// </summary>
        public static string GetPartialEnumerationMessage(int badApps, int totalApps)
        {
            return string.Format(MPSSourceImplResources.MPSFarmFacade_XMLService_Log_PartialEnumeration, badApps, totalApps);
        }

        public static string GetWorkspaceControlNotLicensedMessage(string requestUrl, string requestClass)
        {
            // URL and request class are joined as "url [class]" so the resource needs one
            // placeholder. A null part becomes empty, giving " [class]" for a null URL.
            var urlAndRequestClass = requestUrl + " [" + requestClass + "]";
            return string.Format(MPSSourceImplResources.MPSFarmFacade_XMLService_Log_WorkspaceControlNotLicensed, urlAndRequestClass);
        }

        /// <summary>
        /// The friendly name fills index 0 and the combined "url [class]" fills index 1, built the
        /// same way as in the workspace control message.
        /// </summary>
        public static string GetLaunchNotLicensed(string friendlyName, string requestUrl, string requestClass)
        {
            var urlAndRequestClass = requestUrl + " [" + requestClass + "]";
            return string.Format(MPSSourceImplResources.MPSFarmFacade_XMLService_Log_LaunchNotLicensed, friendlyName, urlAndRequestClass);
        }

        /// <summary>
        /// Only the exception's Message is formatted, so a null exception throws
        /// NullReferenceException here rather than producing a message.
        /// </summary>
        public static string GetConversionFailedMessage(System.Exception exception)
        {
            return string.Format(MPSSourceImplResources.MPSFarmFacade_XMLService_Log_AccessStatusCodeConversionFailed, exception.Message);
        }

        public static string GetTicketingNotSupportedMessage(string farmName)
        {
            return string.Format(MPSSourceImplResources.MPSLaunch_Launch_TicketingNotSupported, farmName ?? "?");
        }

        public static string GetLaunchReferencesNotSupportedMessage(string farmName)
        {
            return string.Format(MPSSourceImplResources.MPSLaunch_Launch_LaunchReferencesNotSupported, farmName ?? "?");
        }

        public static string GetDisabledAppMessage(object appId)
        {
            // appId is an object so any identifier type can be passed; it is formatted with its
            // own string form, or "?" when null.
            return string.Format(MPSSourceImplResources.MPSLaunch_Launch_LaunchedDisabledApp, appId ?? "?");
        }

        public static string GetSessionWithNoAppMessage(string userName, string appName, string sessionDescription)
        {
            // Arguments are passed as userName, sessionDescription, appName, so index 1 of the
            // resource receives the session description and index 2 the application name, not the
            // parameter order.
            return string.Format(MPSSourceImplResources.MPSSource_AppData_SessionWithNoApp, userName, sessionDescription, appName);
        }

        public static string GetFailedRetrievingAccountInfoMessage(string serviceAccount, string accounts)
        {
            return string.Format(MPSSourceImplResources.MPSFarmFacade_XMLService_Log_ErrorRetrievingAccountInfo, serviceAccount, accounts);
        }

        public static string GetXmlServiceFailed()
        {
            // Returned as stored, without formatting, so the resource text must not depend on
            // placeholders being filled.
            return MPSSourceImplResources.MPSFarmFacade_XMLService_Log_XmlServiceFailed;
        }

        public static string GetXmlServiceTried()
        {
            return MPSSourceImplResources.MPSFarmFacade_XMLService_Log_XmlServiceTried;
        }

        public static string GetXmlServiceTriedLeasing(string serverAddress)
        {
            return string.Format(MPSSourceImplResources.MPSFarmFacade_XMLService_Log_XmlServiceTriedLeasing, serverAddress ?? "?");
        }

        public static string GetXmlServiceCorruptXA65Icon(string farmName, string appNames)
        {
            // farmName and appNames are passed without "?" substitution.
            return string.Format(MPSSourceImplResources.MPSFarmFacade_XMLService_Log_XmlServiceCorruptXA65Icon, farmName, appNames);
        }

        public static string GetMoreThanOneServerAddressReturnedMessage(string serverAddress)
        {
            return string.Format(MPSSourceImplResources.MPSFarmFacade_XMLService_Log_MoreThanOneServerAddressReturned, serverAddress ?? "?");
        }

        public static string GetUnsupportedAddressesReturnedMessage(string serverAddress, string unsupportedAddressesStr)
        {
            return string.Format(MPSSourceImplResources.MPSFarmFacade_XMLService_Log_UnsupportedAddressReturned, serverAddress ?? "?", unsupportedAddressesStr ?? "?");
        }

        public static string GetNoServerAddressReturnedMessage(string serverAddress)
        {
            return string.Format(MPSSourceImplResources.MPSFarmFacade_XMLService_Log_NoServerAddressReturned, serverAddress ?? "?");
        }

        public static string GetLeasingModePreventingLaunchMessage(string serverAddress)
        {
            return string.Format(MPSSourceImplResources.LeasingModePreventingLaunch, serverAddress ?? "?");
        }

        public static string VdaLogonDataNotAcceptedMessage(string serverAddress)
        {
            return string.Format(MPSSourceImplResources.MPSFarmFacade_VdaLogonData_NotAccepted, serverAddress ?? "?");
        }

        public static string GetNoUdpAddressReturnedMessage(string serverAddress, string preference)
        {
            // Only the server address gets "?" for null; preference is passed as is.
            return string.Format(MPSSourceImplResources.MPSFarmFacade_XMLService_Log_NoUDPAddressReturned, serverAddress ?? "?", preference);
        }

        public static string GetUnrecognisedUdpAddressPreferenceMessage(string serverAddress, string preference)
        {
            return string.Format(MPSSourceImplResources.MPSFarmFacade_XMLService_Log_UnrecognisedUDPAddressPreference, serverAddress ?? "?", preference);
        }

        public static string GetRequiredZonesFailedOrMissingFromConfigurationMessage(string zoneId)
        {
            // zoneId is formatted as given, with no null substitution.
            return string.Format(MPSSourceImplResources.MPSFarmFacade_XMLService_Log_RequiredZonesFailedOrMissingFromConfiguration, zoneId);
        }

    }
}
