using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using config.config;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PublicAPI.Logging
{
    /// <summary>
    /// Logging class to provide public facade for all WI logging that is exposed by WingCore
    /// to other components (i.e. Extensions).
    /// </summary>
    [LoggingConstantsClass]
    public static class WingPublicLogger
    {
        /// <summary>
        /// Logging category used by libraries that take a dependency on WingCore.
        /// </summary>
        [LoggingCategory("Delivery Services WING")]
        private const short Category = 12345;

        /// <summary>
        /// Placeholder used when it not known how to categorise certain existing log messages.
        /// </summary>
        private const short TODO_REMOVE_ME = 0;

        /// <summary>
        /// Errors related to configuration.
        /// </summary>
        private const short ConfParseError = 1001;
        /// <summary>
        /// Configuration event IDs sit in the 1001–1011 block. The number is what the event log
        /// records, so renumbering breaks any filter or monitor keyed on it.
        /// </summary>
        private const short ConfLoadError = 1002;
        /// <summary>
        /// PNAClientConfig.xml includes duplicate entry
        /// Skipping processing of PNAClient
        /// </summary>
        private const short PNAClientConfLoadError = 1003;
        /// <summary>
        /// 1004 is the only Information-level event in this block that this class raises; the
        /// others it raises are errors or warnings.
        /// </summary>
        private const short ConfReloaded = 1004;
        /// <summary>
        /// Logged as a Warning, not an Error: duplicate keys are reported but loading continues.
        /// </summary>
        private const short ConfDuplicateEntry = 1005;
        private const short UnknownAuthPoint = 1006;
        private const short AnonymousAuthAndRoamingUserEnabled = 1007;
        private const short NDSUnsupported = 1008;
        private const short SSOUnsupported = 1009;
        private const short TwoFactorConfigError = 1010;
        private const short NoAuthenticationMethods = 1011;

        /// <summary>
        /// Errors related to activation (delegation)
        /// </summary>
        private const short NoIFSForJSP = 1201;
        /// <summary>
        /// Activation and delegation IDs continue from 1201 in this block.
        /// </summary>
        private const short NoIFSForLegacyClientSupport = 1202;
        private const short NoIFSForStreamingOnlySite = 1203;
        private const short NoIFSForNonNativeClient = 1204;
        private const short ICAFileSigningFailed = 1205;
        private const short ICAFileSigningSecurityAccessDenied = 1206;

        /// <summary>
        /// PTS Config
        /// </summary>
        private const short PTSConfigurationError = 1101;

        /// <summary>
        /// Errors related to pluggable authentication.
        /// </summary>
        private const short InvalidRedirectUrl = 11001;
        /// <summary>
        /// Pluggable authentication uses five-digit IDs starting at 11001, apart from the
        /// four-digit blocks.
        /// </summary>
        private const short NoClientToDetect = 11002;
        private const short UnsupportedOS = 11003;
        private const short NullUserAgent = 11004;

        /// <summary>
        /// Security Event Log
        /// </summary>
        private const short LogSuppressionInformation = 1201;
        /// <summary>
        /// Security event log IDs take the values 1201–1204.
        /// </summary>
        private const short LogSuppressionWarning = 1202;
        private const short NoEventLogIds = 1203;
        private const short InvalidEventLogId = 1204;

        /// <summary>
        /// Web service SSL and group SID lookup failures use the 1301 block.
        /// </summary>
        private const short WebServiceSslError = 1301;
        private const short CannotGetGroupSIDs = 1302;

        /// <summary>
        /// Two-factor authenticator IDs (1401–1407) cover both the RSA and SafeWord libraries.
        /// </summary>
        private const short RSADLLProblem = 1401;
        private const short RSADLLVersionProblem = 1402;
        private const short SafewordDLLProblem = 1403;
        private const short RSASetPasswordFailed = 1404;
        private const short RSAGetPasswordFailed = 1405;
        private const short SafewordAuthenticatorError = 1406;
        private const short RSADLLIncorrectBitness = 1407;

        /// <summary>
        /// Indicates failures and errors related to detecting the client version
        /// </summary>
        private const short FailedClientVersionDetect = 1501;

        /// <summary>
        /// WING locale messages.
        /// </summary>
        private const short InvalidMarkerFile = 1502;
        /// <summary>
        /// Locale and language pack IDs continue from 1502, after the single client version
        /// detection ID.
        /// </summary>
        private const short CannotAccessDirectory = 1503;
        private const short MissingLanguagePackVersion = 1504;
        private const short InvalidLanguagePackVersion = 1505;
        private const short DefaultLocaleFallback = 1506;

        /// <summary>
        /// RADIUS Authentication
        /// </summary>
        private const short SecretReadError = 1601;
        /// <summary>
        /// RADIUS authentication IDs 1601–1604.
        /// </summary>
        private const short SecretEmpty = 1602;
        private const short RadiusAuthenticatorError = 1603;
        private const short NASIdentifierOrIPAddressRequired = 1604;

        /// <summary>
        /// NDS specific errors
        /// </summary>
        private const short NDSServerFailedContextSearch = 1701;
        /// <summary>
        /// NDS IDs 1701–1702. 1702 is distinct from the per-server 1701 so a total failure can be
        /// told apart from a single server failing.
        /// </summary>
        private const short NDSAllServersFailed = 1702;

        /// <summary>
        /// AuthenticationService class errors
        /// </summary>
        private const short AuthSvcUnknownAccessInfoError = 1801;
        /// <summary>
        /// Authentication service IDs 1801–1807.
        /// </summary>
        private const short AuthSvcUnknownLogoutError = 1802;
        private const short AuthSvcAccessInfoFailed = 1803;
        private const short AuthSvcLogoutFailed = 1804;
        private const short AuthSvcBadURL = 1805;
        private const short ProtocolTransitionFailed = 1806;
        private const short AGChangePasswordNotSupported = 1807;

        /// <summary>
        /// For logging errors relating to transaction Disconnect.
        /// </summary>
        private const short DisconnectInternalError = 1901;

        /// <summary>
        /// For logging errors relating to transaction Reconnect
        /// </summary>
        private const short ReconnectInternalError = 1902;

        /// <summary>
        /// SecureTicketAuth errors
        /// </summary>
        private const short CPMServiceUnknownError = 2001;
        /// <summary>
        /// Secure ticket IDs 2001–2002.
        /// </summary>
        private const short CPMServiceBadURL = 2002;

        /// <summary>
        /// Launch Success/ failure logging
        /// </summary>
        private const short JavaFatalError = 2101;
        /// <summary>
        /// Launch IDs 2101–2106.
        /// </summary>
        private const short DotNetFatalError = 2102;
        private const short ErrorCreatingFileWatcher = 2103;
        private const short UnderscoreInDomainName = 2104;
        private const short ICOClientLaunchFailed = 2105;
        private const short RCOClientLaunchFailed = 2106;

        /// <summary>
        /// failed java
        /// </summary>
        private const short NoJavaClientOnServer = 2201;

        /// <summary>
        /// This range is to logging desktop appliance launch errors
        /// </summary>
        private const short DACIcaLaunchError = 2301;
        /// <summary>
        /// Desktop appliance launch IDs 2301–2306.
        /// </summary>
        private const short DACObjectLaunchZoneError = 2302;
        private const short DACInvalidAuthConfig = 2303;
        private const short DACMoreThanOneDesktop = 2304;
        private const short DACInvalidEmbeddedAuthConfig = 2305;
        private const short DACInvalidMultiAuthConfig = 2306;

        /// <summary>
        /// Authorization hook handling errors/failures
        /// </summary>
        private const short ADFSUnauthenticatedUser = 2401;
        /// <summary>
        /// Authorization hook IDs 2401–2402.
        /// </summary>
        private const short UnauthenticatedUser = 2402;

        /// <summary>
        /// WireException messages - occur when communicating with a XenFarm.
        /// </summary>
        private const short WireException_ServerReadError = 3001;
        /// <summary>
        /// Wire exception IDs run from 3001. 3007 is not assigned, so the next free value in this
        /// block is 3032.
        /// </summary>
        private const short WireException_ServerWriteError = 3002;
        private const short WireException_ConnectionRefused = 3003;
        private const short WireException_UnknownHost = 3004;
        private const short WireException_BadHTTPSyntax = 3005;
        private const short WireException_BadCharlotteSyntax = 3006;
        private const short WireException_PrematurePacketEnd = 3008;
        private const short WireException_HttpErrorPacket = 3009;
        private const short WireException_CharlotteErrorNoServerAvailable = 3010;
        private const short WireException_CharlotteErrorOther = 3011;
        private const short WireException_CharlotteErrorVersionMismatch = 3012;
        private const short WireException_CharlotteErrorBadRequest = 3013;
        private const short WireException_CharlotteErrorParserError = 3014;
        private const short WireException_CharlotteErrorServiceUnavailable = 3015;
        /// <summary>
        /// The HTTP status variants each get their own ID, so the status code can be read from the
        /// event ID alone.
        /// </summary>
        private const short WireException_HttpErrorPacket404 = 3016;
        private const short WireException_HttpErrorPacket405 = 3017;
        private const short WireException_HttpErrorPacket406 = 3018;
        private const short WireException_HttpErrorPacket411 = 3019;
        private const short WireException_HttpErrorPacket409 = 3020;
        private const short WireException_HttpErrorPacket413 = 3021;
        private const short WireException_HttpErrorPacket503 = 3022;
        private const short WireException_XmlParserErrorGeneric = 3023;
        private const short WireException_XmlParserErrorBadXml = 3024;
        private const short WireException_ServerReadErrorSsl = 3025;
        private const short WireException_ConnectionFailedSsl = 3026;
        private const short WireException_NFuseServerLowerVersion = 3027;
        private const short WireException_UnknownRelayServer = 3028;
        private const short WireException_SslErrorGeneralError = 3029;
        private const short WireException_SocksErrorGeneralError = 3030;
        private const short WireException_CapabilityNotSupported = 3031;

        /// <summary>
        /// TransactionStatusException - occur when communicating with a XenFarm.
        /// </summary>
        private const short TransactionStatusException_ChangePasswordConsistencyCheck = 3101;
        /// <summary>
        /// Transaction status IDs 3101–3120, one per status returned by the farm.
        /// </summary>
        private const short TransactionStatusException_CharlotteErrorUnspecified = 3102;
        private const short TransactionStatusException_CharlotteErrorNoAlternateAddress = 3103;
        private const short TransactionStatusException_CharlotteAppHostUnreachable = 3104;
        private const short TransactionStatusException_WorkspaceControlNotTrusted = 3105;
        private const short TransactionStatusException_NotLicensed = 3106;
        private const short TransactionStatusException_CharlotteMFServerOverloaded = 3107;
        private const short TransactionStatusException_TicketingDisabled = 3108;
        private const short TransactionStatusException_NotRegistered = 3109;
        private const short TransactionStatusException_IMAError = 3110;
        private const short TransactionStatusException_UnsupportedAddressType = 3111;
        private const short TransactionStatusException_NoAvailableWorkstation = 3112;
        private const short TransactionStatusException_ConnectionRefused = 3113;
        private const short TransactionStatusException_SidEnumerationDenied = 3114;
        private const short TransactionStatusException_SidEnumerationFailed = 3115;
        private const short TransactionStatusException_WorkstationInMaintenance = 3116;
        private const short TransactionStatusException_OperationNotSupported = 3117;
        private const short TransactionStatusException_ServerTimedOut = 3118;
        private const short TransactionStatusException_WorkstationInMaintenancePowerOff = 3119;
        private const short TransactionStatusException_UserNotFound = 3120;


        /// <summary>
        /// STAClientImpl_InvalidSTAAddress
        /// </summary>
        private const short STAClientImpl_InvalidSTAAddress = 3201;
        /// <summary>
        /// STA client IDs 3201–3205. 3205 is distinct from 3204 so the all-failed case is separate
        /// from one STA failing.
        /// </summary>
        private const short STAClientImpl_V4TicketsNotSupported = 3202;
        private const short STAClientImpl_BadTicket = 3203;
        private const short STAClientImpl_STAFailed = 3204;
        private const short STAClientImpl_AllSTAsFailed = 3205;

        /// <summary>
        /// CtxTransactionTransport_UnexpectedClosedConnection
        /// </summary>
        private const short CtxTransactionTransport_UnexpectedClosedConnection = 3301;

        /// <summary>
        /// ObrotroHttpStream_PooledSocketDestroyed
        /// </summary>
        private const short ObrotroHttpStream_PooledSocketDestroyed = 3401;

        /// <summary>
        /// Used by MPSFarmFacade to record XML service access failed messages
        /// </summary>
        private const short MPSFarmFacade_XMLService_Log_XmlServiceFailed = 4001;
        /// <summary>
        /// XML service IDs for the farm facade, 4001–4009.
        /// </summary>
        private const short MPSFarmFacade_XMLService_Log_XmlServiceTried = 4002;
        private const short MPSFarmFacade_XMLService_Log_AllXMLServicesFailed = 4003;
        private const short MPSFarmFacade_XMLService_Log_AccessStatusCodeConversionFailed = 4004;
        private const short MPSFarmFacade_XMLService_Log_PartialEnumeration = 4005;
        private const short MPSFarmFacade_XMLService_Log_LogInLicenseError = 4006;
        private const short MPSFarmFacade_XMLService_Log_WorkspaceControlNotLicensed = 4007;
        private const short MPSFarmFacade_XMLService_Log_LaunchNotLicensed = 4008;
        private const short MPSFarmFacade_XMLService_Log_ErrorRetrievingAccountInfo = 4009;

        /// <summary>
        /// Used by MPSSource to record App Data gathering errors
        /// </summary>
        private const short MPSSource_AppData_SessionWithNoApp = 4101;

        /// <summary>
        /// Used by MPSLaunch to record Launch errors
        /// </summary>
        private const short MPSLaunch_Launch_TicketingNotSupported = 4201;
        /// <summary>
        /// Launch IDs 4201–4203.
        /// </summary>
        private const short MPSLaunch_Launch_LaunchedDisabledApp = 4202;
        private const short MPSLaunch_Launch_LaunchReferencesNotSupported = 4203;

        /// <summary>
        /// Used by MPSFarmFacade to record configuration errors (known by config constructor)
        /// </summary>
        private const short MPSFarmFacade_Config_Log_InvalidFarmConfig = 4301;

        /// <summary>
        /// Used by PNAgentBuilder to record configuration errors
        /// </summary>
        private const short PNAgentBuilder_Config_Log_NoFarms = 5001;
        /// <summary>
        /// PNAgent builder configuration IDs 5001–5003.
        /// </summary>
        private const short PNAgentBuilder_Config_Log_ConfigParseError = 5002;
        private const short PNAgentBuilder_Config_Log_SystemError = 5003;

        /// <summary>
        /// Used by RadeService to record XML service access failed messages
        /// </summary>
        private const short RadeService_XMLService_Log_XmlServiceFailed = 6001;
        /// <summary>
        /// Rade service IDs 6001–6007 share one block across the service and the builder.
        /// </summary>
        private const short RadeService_XMLService_Log_XmlServiceTried = 6002;
        private const short RadeService_XMLService_Log_AllXMLServicesFailed = 6003;

        /// <summary>
        /// Used by RadeService to record configuration errors (known by config constructor)
        /// </summary>
        private const short RadeService_Config_Log_InvalidFarmConfig = 6004;

        /// <summary>
        /// Used by RadeBuilder to record configuration errors
        /// </summary>
        private const short RadeBuilder_Config_Log_NoFarms = 6005;
        /// <summary>
        /// Validation rule IDs follow the builder's 6005 in the same block.
        /// </summary>
        private const short RadeService_Config_Log_NoValidationRulesFile = 6006;
        private const short RadeService_Config_Log_InvalidValidationRule = 6007;

        /// <summary>
        /// Used by WebPNBuilder to record configuration errors
        /// </summary>
        private const short WebPNBuilder_Config_Log_NoFarms = 7001;
        /// <summary>
        /// WebPN builder configuration IDs 7001–7003.
        /// </summary>
        private const short WebPNBuilder_Config_Log_ConfigParseError = 7002;
        private const short WebPNBuilder_Config_Log_SystemError = 7003;

        #region XML protocol request handling

        /// <summary>
        /// XML protocol request IDs 8001–8006.
        /// </summary>
        private const short EnumerateXMLProtocolError = 8001;
        private const short LaunchXMLProtocolError = 8002;
        private const short ReconnectXMLProtocolError = 8003;

        /// <summary>
        /// This is intended for use by the PNA service to log requests for nonexistent or incorrectly identified site.
        /// </summary>
        private const short NonexistentPNAConfigRequested = 8004;
        /// <summary>
        /// PNA launch and desktop control IDs continue the 8000 block.
        /// </summary>
        private const short PNALaunchError = 8005;
        private const short DesktopControlXMLProtocolError = 8006;
        #endregion

        /// <summary>
        /// Logs an error message by its display text and category, using the placeholder event ID.
        /// </summary>
        /// <param name="message"></param>
        [Obsolete]
        public static void LogErrorMessage(string message)
        {
            // Event ID 0 is the placeholder for messages with no assigned ID. A null exception is
            // passed, so only the message text reaches the log.
            Logger.LogMessage((short)TODO_REMOVE_ME, (short)Category, MessageType.Error, null, message);
        }

        /// <summary>
        /// Logs successful configuration reload.
        /// </summary>
        public static void LogConfigurationReloaded()
        {
            // Logged as Information, with no exception attached.
            Logger.LogMessage((short)ConfReloaded, (short)Category, MessageType.Information, null, EventLogLocaliser.GetConfigurationReloadedMessage());
        }

        /// <summary>
        /// Logs configuration parse error (i.e. invalid contents) that occured during configuration reload.
        /// </summary>
        /// <param name="ex">Exception that is associated with the error.</param>
        public static void LogConfigurationParseError(Exception ex)
        {
            // ex.Message is read, so a null ex throws a NullReferenceException here instead of
            // logging.
            Logger.LogMessage((short)ConfParseError, (short)Category, MessageType.Error, ex, EventLogLocaliser.GetConfigurationParseErrorMessage(ex.Message));
        }

        /// <summary>
        /// Logs configuration load error.
        /// </summary>
        /// <param name="ex">Exception that is associated with the error.</param>
        public static void LogConfigurationLoadError(Exception ex)
        {
            // The message text does not include ex.Message. The detail is carried only by the
            // exception argument.
            Logger.LogMessage((short)ConfLoadError, (short)Category, MessageType.Error, ex, EventLogLocaliser.GetConfigurationLoadErrorMessage());
        }

        /// <summary>
        /// Logs warning about duplicate configuration keys.
        /// </summary>
        /// <param name="duplicateKeys">Duplicate keys to log.</param>
        public static void LogConfigurationDuplicateKeys(ICollection<string> duplicateKeys)
        {
            // ToArray throws if duplicateKeys is null. An empty collection still writes a warning.
            Logger.LogMessage((short)ConfDuplicateEntry, (short)Category, MessageType.Warning, null, EventLogLocaliser.GetConfigrationDuplicateKeysError(duplicateKeys.ToArray()));
        }

        /// <summary>
        /// Logs configuration load error for Configurable PNA Client.
        /// </summary>
        /// <param name="ex">Exception that is associated with the error.</param>
        public static void LogConfigurationPnaLoadError(Exception ex)
        {
            // This uses the same localised text as the general load error. Only event ID 1003
            // tells the PNA client case apart.
            Logger.LogMessage((short)PNAClientConfLoadError, (short)Category, MessageType.Error, ex, EventLogLocaliser.GetConfigurationLoadErrorMessage());
        }
    }
}
