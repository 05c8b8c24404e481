/*
 * Turns WING events into event log entries through Logger.LogMessage. Each public method fixes one
 * Int16 message id and a severity, and may attach an exception. It passes these under the shared
 * Category. All methods except the obsolete raw-message one build their text through a localiser:
 * EventLogLocaliser, XmlClientLocaliser, MPSSourceLocaliser or RadeLocaliser. The private
 * constants are the only state, so callers never pass ids; choosing a method chooses the id and
 * severity. Where a localiser is used, its text is built before the log call, so a localiser that
 * throws stops the entry from being written. No method keeps anything between calls, so they can
 * be called in any order.
 */
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using config.config;
using com.obrotro.wing.core.xmlclient;
using com.obrotro.wing.radeimpl;
using com.obrotro.wing.core.mpssourceimpl;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Private.Logging
{
    /// <summary>
    /// Constants are grouped by the component that raises them, and the range comments give each
    /// block. When adding an id, check the values already declared, because the number passed to
    /// Logger.LogMessage is what separates one kind of entry from another within the category.
    /// </summary>
    [LoggingConstantsClass]
    public static class WingPrivateLogger
    {
        /// <summary>
        /// Every Logger.LogMessage call in the class passes this value as its second argument, so
        /// all entries share one category. The LoggingCategory attribute gives that category its
        /// display name.
        /// </summary>
        [LoggingCategory("Delivery Services WING Internal")] private const Int16 Category = 12346;
        
        //1001-2999 reserved for old network appliance
        //1001-1010
        //temp work around for Event Log Viewer that by default shows MessageId = 0
        private const Int16 TODO_REMOVE_ME = 0;
        /// <summary>
        /// The configuration methods below use 1001, 1002, 1004 and 1005, and use 1003 for the PNA
        /// client load failure. Parse and load failures are logged as errors, a reload as
        /// information and duplicate keys as a warning.
        /// </summary>
        private const Int16 ConfParseError = 1001;
        private const Int16 ConfLoadError = 1002;
        private const Int16 PNAClientConfLoadError = 1003;
        private const Int16 ConfReloaded = 1004;
        private const Int16 ConfDuplicateEntry = 1005;
        private const Int16 UnknownAuthPoint = 1006;
        private const Int16 AnonymousAuthAndRoamingUserEnabled = 1007;
        private const Int16 NDSUnsupported = 1008;
        private const Int16 SSOUnsupported = 1009;
        private const Int16 TwoFactorConfigError = 1010;
        private const Int16 NoAuthenticationMethods = 1011;
        
        //1201- Error occurred when loading a file
        private const Int16 NoIFSForJSP = 1201;
        private const Int16 NoIFSForLegacyClientSupport = 1202;
        private const Int16 NoIFSForStreamingOnlySite = 1203;
        private const Int16 NoIFSForNonNativeClient = 1204;
        private const Int16 ICAFileSigningFailed = 1205;
        private const Int16 ICAFileSigningSecurityAccessDenied = 1206;
		// 1101-1199
        private const Int16 PTSConfigurationError = 1101;

//11001-12999 wing config file reader messagsId
        private const Int16 InvalidRedirectUrl = 11001;
        private const Int16 NoClientToDetect = 11002;
        private const Int16 UnsupportedOS = 11003;
        private const Int16 NullUserAgent = 11004;
        
        //Event Log (report) suppression messages
        private const Int16 LogSuppressionInformation = 1201; //Not In DeliveryServices.Logger
        private const Int16 LogSuppressionWarning = 1202; //Not In DeliveryServices.Logger

        private const Int16 NoEventLogIds = 1203; 
        private const Int16 InvalidEventLogId = 1204; 

        private const Int16 WebServiceSslError = 1301;
        private const Int16 CannotGetGroupSIDs = 1302;

        private const Int16 RSADLLProblem = 1401;
        private const Int16 RSADLLVersionProblem = 1402;
        private const Int16 SafewordDLLProblem = 1403;
        private const Int16 RSASetPasswordFailed = 1404;
        private const Int16 RSAGetPasswordFailed = 1405;
        private const Int16 SafewordAuthenticatorError = 1406;
        private const Int16 RSADLLIncorrectBitness = 1407;

        private const Int16 FailedClientVersionDetect = 1501;
        private const Int16 InvalidMarkerFile = 1502;
        private const Int16 CannotAccessDirectory = 1503;
        private const Int16 MissingLanguagePackVersion = 1504;
        private const Int16 InvalidLanguagePackVersion = 1505;
        private const Int16 DefaultLocaleFallback = 1506;

        private const Int16 SecretReadError = 1601;
        private const Int16 SecretEmpty = 1602;
        private const Int16 RadiusAuthenticatorError = 1603;
        private const Int16 NASIdentifierOrIPAddressRequired = 1604;

        private const Int16 NDSServerFailedContextSearch = 1701;
        private const Int16 NDSAllServersFailed = 1702;

        private const Int16 AuthSvcUnknownAccessInfoError = 1801;
        private const Int16 AuthSvcUnknownLogoutError = 1802;
        private const Int16 AuthSvcAccessInfoFailed = 1803;
        private const Int16 AuthSvcLogoutFailed = 1804;
        private const Int16 AuthSvcBadURL = 1805;
        private const Int16 ProtocolTransitionFailed = 1806;
        private const Int16 AGChangePasswordNotSupported = 1807;

        private const Int16 DisconnectInternalError = 1901;
        private const Int16 ReconnectInternalError = 1902;

        private const Int16 CPMServiceUnknownError = 2001;
        private const Int16 CPMServiceBadURL = 2002;

        private const Int16 JavaFatalError = 2101;
        private const Int16 DotNetFatalError = 2102;
        private const Int16 ErrorCreatingFileWatcher = 2103;
        private const Int16 UnderscoreInDomainName = 2104;
        private const Int16 ICOClientLaunchFailed = 2105;
        private const Int16 RCOClientLaunchFailed = 2106;

        private const Int16 NoJavaClientOnServer = 2201;

        private const Int16 DACIcaLaunchError = 2301;
        private const Int16 DACObjectLaunchZoneError = 2302;
        private const Int16 DACInvalidAuthConfig = 2303;
        private const Int16 DACMoreThanOneDesktop = 2304;
        private const Int16 DACInvalidEmbeddedAuthConfig = 2305;
        private const Int16 DACInvalidMultiAuthConfig = 2306;

        private const Int16 ADFSUnauthenticatedUser = 2401;
        private const Int16 UnauthenticatedUser = 2402;

        private const Int16 VdaLogonDataNotAccepted = 2501;


		//wire exceptions, invalid logins, connection & communication errors
		private const Int16 WireException_ServerReadError = 3001;
		/// <summary>
		/// No constant has the value 3007; the block goes from 3006 to 3008, so don't assume the
		/// wire ids are contiguous.
		/// </summary>
		private const Int16 WireException_ServerWriteError = 3002;
		private const Int16 WireException_ConnectionRefused = 3003;
		private const Int16 WireException_UnknownHost = 3004;
		private const Int16 WireException_BadHTTPSyntax = 3005;
		private const Int16 WireException_BadCharlotteSyntax = 3006;
		private const Int16 WireException_PrematurePacketEnd = 3008;
		private const Int16 WireException_HttpErrorPacket = 3009;
		private const Int16 WireException_CharlotteErrorNoServerAvailable = 3010;
		private const Int16 WireException_CharlotteErrorOther = 3011;
		private const Int16 WireException_CharlotteErrorVersionMismatch = 3012;
		private const Int16 WireException_CharlotteErrorBadRequest = 3013;
		private const Int16 WireException_CharlotteErrorParserError = 3014;
		private const Int16 WireException_CharlotteErrorServiceUnavailable = 3015;
		/// <summary>
		/// The HTTP status in each name is not part of its id. Ids follow declaration order, so 404
		/// is 3016, 411 is 3019 and 409 is 3020; look the value up rather than working it out from
		/// the status code.
		/// </summary>
		private const Int16 WireException_HttpErrorPacket404 = 3016;
		private const Int16 WireException_HttpErrorPacket405 = 3017;
		private const Int16 WireException_HttpErrorPacket406 = 3018;
		private const Int16 WireException_HttpErrorPacket411 = 3019;
		private const Int16 WireException_HttpErrorPacket409 = 3020;
		private const Int16 WireException_HttpErrorPacket413 = 3021;
		private const Int16 WireException_HttpErrorPacket503 = 3022;
		private const Int16 WireException_XmlParserErrorGeneric = 3023;
		private const Int16 WireException_XmlParserErrorBadXml = 3024;
		private const Int16 WireException_ServerReadErrorSsl = 3025;
		private const Int16 WireException_ConnectionFailedSsl = 3026;
		private const Int16 WireException_NFuseServerLowerVersion = 3027;
		private const Int16 WireException_UnknownRelayServer = 3028;
		private const Int16 WireException_SslErrorGeneralError = 3029;
		private const Int16 WireException_SocksErrorGeneralError = 3030;
		private const Int16 WireException_CapabilityNotSupported = 3031;


		//TransactionStatusException
		private const Int16 TransactionStatusException_ChangePasswordConsistencyCheck = 3101;
		private const Int16 TransactionStatusException_CharlotteErrorUnspecified = 3102;
		private const Int16 TransactionStatusException_CharlotteErrorNoAlternateAddress = 3103;
		private const Int16 TransactionStatusException_CharlotteAppHostUnreachable = 3104;
		private const Int16 TransactionStatusException_WorkspaceControlNotTrusted = 3105;
		private const Int16 TransactionStatusException_NotLicensed = 3106;
		private const Int16 TransactionStatusException_CharlotteMFServerOverloaded = 3107;
		private const Int16 TransactionStatusException_TicketingDisabled = 3108;
		private const Int16 TransactionStatusException_NotRegistered = 3109;
		private const Int16 TransactionStatusException_IMAError = 3110;
		private const Int16 TransactionStatusException_UnsupportedAddressType = 3111;
		private const Int16 TransactionStatusException_NoAvailableWorkstation = 3112;
		private const Int16 TransactionStatusException_ConnectionRefused = 3113;
		private const Int16 TransactionStatusException_SidEnumerationDenied = 3114;
		private const Int16 TransactionStatusException_SidEnumerationFailed = 3115;
		private const Int16 TransactionStatusException_WorkstationInMaintenance = 3116;
		private const Int16 TransactionStatusException_OperationNotSupported = 3117;
		private const Int16 TransactionStatusException_ServerTimedOut = 3118;
        private const Int16 TransactionStatusException_WorkstationInMaintenancePowerOff = 3119;
        private const Int16 TransactionStatusException_UserNotFound = 3120;

		//STAClientImpl
		private const Int16 STAClientImpl_InvalidSTAAddress = 3201;
		private const Int16 STAClientImpl_V4TicketsNotSupported = 3202;
		private const Int16 STAClientImpl_BadTicket = 3203;
		private const Int16 STAClientImpl_STAFailed = 3204;
		private const Int16 STAClientImpl_AllSTAsFailed = 3205;

		//com.obrotro.wing.core.xmlclient.CtxTransactionTransport
		private const Int16 CtxTransactionTransport_UnexpectedClosedConnection = 3301;

		//com.obrotro.wing.core.xmlclient.ObrotroHttpStream.PooledSocket.Destroy()
		private const Int16 ObrotroHttpStream_PooledSocketDestroyed = 3401;


		//core.mpsfarmfacadeimpl
		private const Int16 MPSFarmFacade_XMLService_Log_XmlServiceFailed = 4001;
		private const Int16 MPSFarmFacade_XMLService_Log_XmlServiceTried = 4002;
		/// <summary>
		/// LogAllXmlServicesFailed chooses between this id and 4012 at run time, depending on how
		/// many services were tried.
		/// </summary>
		private const Int16 MPSFarmFacade_XMLService_Log_AllXMLServicesFailed = 4003;
		private const Int16 MPSFarmFacade_XMLService_Log_AccessStatusCodeConversionFailed = 4004;
		private const Int16 MPSFarmFacade_XMLService_Log_PartialEnumeration = 4005;
		private const Int16 MPSFarmFacade_XMLService_Log_LogInLicenseError = 4006;
		private const Int16 MPSFarmFacade_XMLService_Log_WorkspaceControlNotLicensed = 4007;
		private const Int16 MPSFarmFacade_XMLService_Log_LaunchNotLicensed = 4008;
		private const Int16 MPSFarmFacade_XMLService_Log_ErrorRetrievingAccountInfo = 4009;
		private const Int16 MPSFarmFacade_XMLService_Log_XmlServiceFailedHealthCheck = 4010;
		private const Int16 MPSFarmFacade_XMLService_Log_XmlServicePassedHealthCheck = 4011;
        private const Int16 MPSFarmFacade_XMLService_Log_NoXMLServicesContacted = 4012;
        private const Int16 MPSFarmFacade_XMLService_Log_XmlServiceCorruptXA65Icon = 4013;


		//core.mpsfarmfacadeimpl
		private const Int16 MPSSource_AppData_SessionWithNoApp = 4101;

		
		//core.mpsfarmfacadeimpl.MPSLaunch.Launch()
		private const Int16 MPSLaunch_Launch_TicketingNotSupported = 4201;
		private const Int16 MPSLaunch_Launch_LaunchedDisabledApp = 4202;
		private const Int16 MPSLaunch_Launch_LaunchReferencesNotSupported = 4203;
		//core.mpsfarmfacadeimpl.MPSFarmFacade.ConfigArrayReceived()
		private const Int16 MPSFarmFacade_Config_Log_InvalidFarmConfig = 4301;
        private const Int16 MPSFarmFacade_MoreThanOneServerAddressReturned = 4302;
	    private const Int16 MPSFarmFacade_UnsupportedAddressReturned = 4303;
	    private const Int16 MPSFarmFacade_NoServerAddressReturned = 4304;
        /// <summary>
        /// Sits in the 4300 block beside the farm config ids. LogAllXmlServicesFailedLeasing logs
        /// it as a warning, unlike the error-level 4003.
        /// </summary>
        private const Int16 MPSFarmFacade_XMLService_Log_AllXMLServicesFailedLeasing = 4305;
        private const Int16 MPSFarmFacade_NoUdpAddressReturned = 4306;
        private const Int16 MPSFarmFacade_UnrecognisedUdpAddressPreference = 4307;
	    private const Int16 MPSFarmFacade_RequiredZonesFailedOrMissingFromConfiguration = 4308;

        //core.PNAgentBuilder
		private const Int16 PNAgentBuilder_Config_Log_NoFarms = 5001;
		private const Int16 PNAgentBuilder_Config_Log_ConfigParseError = 5002;
		private const Int16 PNAgentBuilder_Config_Log_SystemError = 5003;


		//radeimpl.RemoteAppDataEnumerationService
		private const Int16 RadeService_XMLService_Log_XmlServiceFailed = 6001;
		private const Int16 RadeService_XMLService_Log_XmlServiceTried = 6002;
		private const Int16 RadeService_XMLService_Log_AllXMLServicesFailed = 6003;
		
		//radeimpl.RadeService
		private const Int16 RadeService_Config_Log_InvalidFarmConfig = 6004;
		
		//radeimpl.RadeBuilder
		private const Int16 RadeBuilder_Config_Log_NoFarms = 6005;
		
		//radeimpl.RadeService
		private const Int16 RadeService_Config_Log_NoValidationRulesFile = 6006;
		private const Int16 RadeService_Config_Log_InvalidValidationRule = 6007;


		//core.WebPNBuilder
		private const Int16 WebPNBuilder_Config_Log_NoFarms = 7001;
		private const Int16 WebPNBuilder_Config_Log_ConfigParseError = 7002;
		private const Int16 WebPNBuilder_Config_Log_SystemError = 7003;


	//Xml Protocol Errors
		private const Int16 EnumerateXMLProtocolError = 8001;
		private const Int16 LaunchXMLProtocolError = 8002;
		private const Int16 ReconnectXMLProtocolError = 8003;
		private const Int16 NonexistentPNAConfigRequested = 8004;
		
		private const Int16 PNALaunchError = 8005;

		private const Int16 DesktopControlXMLProtocolError = 8006;

        /// <summary>
        /// Alone in its block, and used only by LogLeasingModePreventingLaunch.
        /// </summary>
        private const Int16 LeasingModePreventingLaunch = 9001;

        /// <summary>
        /// Logs at Error under id 0 with no exception, and writes the message exactly as given with
        /// no localisation. The Obsolete attribute makes every caller produce a compiler warning.
        /// </summary>
        [Obsolete]
        public static void LogErrorMessage(string message)
        {
            Logger.LogMessage(TODO_REMOVE_ME, Category, MessageType.Error, null, message);
        }
		
        /// <summary>
        /// Information entry. The localiser call takes no arguments, so the text is the same on
        /// every reload.
        /// </summary>
        public static void LogConfigurationReloaded()
        {
            Logger.LogMessage(ConfReloaded, Category, MessageType.Information, null, 
                EventLogLocaliser.GetConfigurationReloadedMessage());
        }

        /// <summary>
        /// ex is used twice: it is attached as the entry's exception, and its Message is put into
        /// the localised text. ex must not be null, because ex.Message is read before the log call
        /// and would throw NullReferenceException.
        /// </summary>
        public static void LogConfigurationParseError(Exception ex)
        {
            Logger.LogMessage(ConfParseError, Category, MessageType.Error, ex, 
                EventLogLocaliser.GetConfigurationParseErrorMessage(ex.Message));
        }

        /// <summary>
        /// Attaches ex, but the text does not include it. LogConfigurationPnaLoadError uses the
        /// same localiser text, so only the id (1002 here, 1003 there) tells the two failures apart
        /// in the log.
        /// </summary>
        public static void LogConfigurationLoadError(Exception ex)
        {
            Logger.LogMessage(ConfLoadError, Category, MessageType.Error, ex, 
                EventLogLocaliser.GetConfigurationLoadErrorMessage());
        }

        /// <summary>
        /// Warning level. The keys are copied with LINQ ToArray before formatting, so a null
        /// collection throws ArgumentNullException and nothing is written. An empty collection
        /// still logs, with an empty array, and the keys {"a","b"} reach the localiser as a
        /// two-element array.
        /// </summary>
        public static void LogConfigurationDuplicateKeys(ICollection<string> duplicateKeys)
        {
            Logger.LogMessage(ConfDuplicateEntry, Category, MessageType.Warning, null,
                EventLogLocaliser.GetConfigrationDuplicateKeysError(duplicateKeys.ToArray()));
        }

        /// <summary>
        /// Error with ex attached; it differs from the general load error only by its id.
        /// </summary>
        public static void LogConfigurationPnaLoadError(Exception ex)
        {
            Logger.LogMessage(PNAClientConfLoadError, Category, MessageType.Error, ex,
                EventLogLocaliser.GetConfigurationLoadErrorMessage());
        }

		public static void LogUnexpectedClosedConnection()
		{
			Logger.LogMessage(PNAClientConfLoadError,
				Category,
				MessageType.Information,
				null,
				XmlClientLocaliser.
			 		GetUnexpectedClosedConnectionMessage());
		}

		public static void LogSTAClientImplAllStasFailed(string[] staUrls)
		{
			string message = XmlClientLocaliser.
				GetAllStasFailedMessage(staUrls);
            
			Logger.LogMessage(PNAClientConfLoadError,
				Category,
				MessageType.Error,
				null,
				message);
		}

		/// <summary>
		/// The generic STA failure text is fetched first and passed in as an argument, so the final
		/// message joins it with the offending URL; both texts come from XmlClientLocaliser.
		/// </summary>
		public static void LogStaClientInvalidStaAddress(
			string staUrl)
		{
			string message = XmlClientLocaliser.GetInvalidStaAddressMessage(staUrl,
				XmlClientLocaliser.GetStaFailedMessage());
			Logger.LogMessage(
				STAClientImpl_InvalidSTAAddress,
				Category,
				MessageType.Error,
				null,
				message);
		}

		public static void LogStaClientImplStaV4TicketsNotSupported(string staUrl)
		{
			Logger.LogMessage(
				STAClientImpl_InvalidSTAAddress,
				Category,
				MessageType.Information,
				null,
				XmlClientLocaliser.GetStaV4TicketsNotSupportedMessage(staUrl));
		}

		/// <summary>
		/// As in the invalid-address case, the generic STA failure text is nested into the message.
		/// The four type strings follow it in pairs, each ticket or authority type just before its
		/// transaction counterpart, and this positional order must match the localiser's
		/// parameters.
		/// </summary>
		public static void LogStaClientImplBadTicket(string requestUrl, string ticketType, string transactionTicketType, string authorityType, string transactionAuthorityType)
		{
			string message =
				XmlClientLocaliser.GetStaBadTicketMessage(requestUrl, 
				XmlClientLocaliser.GetStaFailedMessage(), 
				ticketType, transactionTicketType, 
				authorityType, transactionAuthorityType);
			Logger.LogMessage(
				STAClientImpl_BadTicket,
				Category,
				MessageType.Error,
				null,
				message);
		}
		/// <summary>
		/// Error entry whose text takes only the farm name; LogLaunchReferencesNotSupported below
		/// has the same shape with id 4203.
		/// </summary>
		public static void LogTicketingNotSupported(string farmName)
		{
			Logger.LogMessage(
				MPSLaunch_Launch_TicketingNotSupported,
				Category,
				MessageType.Error,
				null,
				MPSSourceLocaliser.GetTicketingNotSupportedMessage(farmName));
		}

		public static void LogLaunchReferencesNotSupported(string farmName)
		{
			Logger.LogMessage(
				MPSLaunch_Launch_LaunchReferencesNotSupported,
				Category,
				MessageType.Error,
				null,
				MPSSourceLocaliser.GetLaunchReferencesNotSupportedMessage(farmName));
		}

		/// <summary>
		/// appName is typed Object and passed on unchanged, so any value the localiser can format
		/// may be given. The entry is a warning, not an error.
		/// </summary>
		public static void LogDisabledAppLaunchAttempt(Object appName)
		{
			Logger.LogMessage(
				MPSLaunch_Launch_LaunchedDisabledApp,
				Category,
				MessageType.Warning,
				null,
				MPSSourceLocaliser.GetDisabledAppMessage(appName));
		}

		/// <summary>
		/// Both counts reach the localiser unchanged. Nothing here compares corruptCount with count
		/// or skips a zero count, so a call of (0, 10) still writes a warning.
		/// </summary>
		public static void LogPartialEnumeration(int corruptCount, int count)
		{
            Logger.LogMessage(
				MPSFarmFacade_XMLService_Log_PartialEnumeration,
				Category,
				MessageType.Warning,
				null,
				MPSSourceLocaliser.GetPartialEnumerationMessage(corruptCount, count));
		}

		/// <summary>
		/// The three strings are passed in the order user, application, session description. The
		/// result is a warning with no exception attached.
		/// </summary>
		public static void LogSessionWithNoAppMessage(string userName, string appName,
			string sessionDescription)
		{
			string message =
				MPSSourceLocaliser.GetSessionWithNoAppMessage(
					userName,
					appName,
					sessionDescription);
			Logger.LogMessage(
				MPSSource_AppData_SessionWithNoApp,
				Category,
				MessageType.Warning,
				null,
				message);
		}

		public static void LogPooledSocketDestroyed()
		{
			Logger.LogMessage(
				MPSLaunch_Launch_LaunchedDisabledApp,
				Category,
				MessageType.Information,
				null,
				XmlClientLocaliser.GetPooledSocketDestroyedMessage());
		}

		/// <summary>
		/// Error with no exception. The friendly name, request URL and request class go to the
		/// localiser in that order.
		/// </summary>
		public static void LogLaunchingNotLicensed(string friendlyName, String requestUrl, String requestClass)
		{
			Logger.LogMessage(
                MPSFarmFacade_XMLService_Log_LaunchNotLicensed,
				Category,
				MessageType.Error,
				null,
				MPSSourceLocaliser.GetLaunchNotLicensed(friendlyName, requestUrl, requestClass));
		}

		/// <summary>
		/// The same exception is attached to the entry and also handed whole to the localiser,
		/// which builds the text from it instead of from a caller string.
		/// </summary>
		public static void LogConversionFailed(Exception ex)
		{
			Logger.LogMessage(
				MPSFarmFacade_XMLService_Log_AccessStatusCodeConversionFailed,
				Category,
				MessageType.Error,
				ex,
				MPSSourceLocaliser.GetConversionFailedMessage(ex));
		}

		/// <summary>
		/// Chooses the id from the count. Any positive servicesTried logs 4003 with the all-failed
		/// text; 0 or a negative value logs 4012 with the none-contacted text. For example, 3 logs
		/// 4003 and 0 logs 4012. Both branches log at Error with no exception.
		/// </summary>
		public static void LogAllXmlServicesFailed(string farmName, int servicesTried)
		{
            if (0 < servicesTried)
            {
                string message = MPSSourceLocaliser.GetAllXmlServicesFailedMessage(farmName);
                Logger.LogMessage(
                    MPSFarmFacade_XMLService_Log_AllXMLServicesFailed, 
                    Category,
                    MessageType.Error,
                    null,
                    message);
            }
            else
            {
                string message = MPSSourceLocaliser.GetNoXmlServicesContactedMessage(farmName);
                Logger.LogMessage(
                    MPSFarmFacade_XMLService_Log_NoXMLServicesContacted,
                    Category,
                    MessageType.Error,
                    null,
                    message);
            }
		}

        /// <summary>
        /// Warning-level counterpart of LogAllXmlServicesFailed. It takes no count, so it does not
        /// split out a none-contacted case.
        /// </summary>
        public static void LogAllXmlServicesFailedLeasing(string farmName)
        {
            Logger.LogMessage(
                MPSFarmFacade_XMLService_Log_AllXMLServicesFailedLeasing,
                Category,
                MessageType.Warning,
                null,
                MPSSourceLocaliser.GetAllXmlServicesFailedLeasingMessage(farmName));
        }

		public static void LogXmlServiceFailedLeasing(string farmName, string context)
		{
			Logger.LogMessage(
				MPSFarmFacade_XMLService_Log_XmlServiceFailed,
				Category,
				MessageType.Warning,
				null,
				MPSSourceLocaliser.GetXmlServiceTriedLeasing(context));
		}

        /// <summary>
        /// appNames is a single string, so any list of names must already be formatted by the
        /// caller. It goes to the localiser together with the farm name.
        /// </summary>
        public static void LogXmlServiceCorruptXA65Icon(string farmName, string appNames)
        {
            Logger.LogMessage(
                MPSFarmFacade_XMLService_Log_XmlServiceCorruptXA65Icon,
                Category,
                MessageType.Warning,
                null,
                MPSSourceLocaliser.GetXmlServiceCorruptXA65Icon(farmName, appNames));
        }

		/// <summary>
		/// Logged at Information even though it reports a failure. failureDetails defaults to null
		/// and is passed on as given, so callers may leave it out.
		/// </summary>
		public static void LogXmlServiceFailedHealthCheck(string farmName, string serverName, string failureDetails = null)
		{
			string message = MPSSourceLocaliser.GetXmlServiceFailedHealthCheckMessage(farmName, serverName, failureDetails);
			Logger.LogMessage(
				MPSFarmFacade_XMLService_Log_XmlServiceFailedHealthCheck,
				Category,
				MessageType.Information,
				null,
				message);
		}

		/// <summary>
		/// Information entry paired with the failed check above; it takes the same farm and server
		/// arguments but uses id 4011.
		/// </summary>
		public static void LogXmlServicePassedHealthCheck(string farmName, string serverName)
		{
			string message = MPSSourceLocaliser.GetXmlServicePassedHealthCheckMessage(farmName, serverName);
			Logger.LogMessage(
				MPSFarmFacade_XMLService_Log_XmlServicePassedHealthCheck,
				Category,
				MessageType.Information,
				null,
				message);
		}

		/// <summary>
		/// Error 4006; the user name is the only input to the text.
		/// </summary>
		public static void LogLicenseFailedAtLogin(string userName)
		{
			Logger.LogMessage(
				MPSFarmFacade_XMLService_Log_LogInLicenseError,
				Category,
				MessageType.Error,
				null,
				MPSSourceLocaliser.GetLoginLicenseFailed(userName));
		}

		public static void LogWorkspaceControlNotLicensed(string requestClass, String getRequestUrl)
		{
			Logger.LogMessage(
				MPSFarmFacade_XMLService_Log_WorkspaceControlNotLicensed,
				Category,
				MessageType.Error,
				null,
				MPSSourceLocaliser.GetWorkspaceControlNotLicensedMessage(requestClass, requestClass));
		}

		/// <summary>
		/// Error 4009. accountsListStr arrives as one preformatted string and is passed on beside
		/// the service address.
		/// </summary>
		public static void LogFailedToRetrieveAccountInfo(string serviceAddress, string accountsListStr)
		{
			Logger.LogMessage(
				MPSFarmFacade_XMLService_Log_ErrorRetrievingAccountInfo,
				Category,
				MessageType.Error,
				null,
				MPSSourceLocaliser.GetFailedRetrievingAccountInfoMessage(serviceAddress, accountsListStr));
		}

        /// <summary>
        /// Uses RadeLocaliser instead of MPSSourceLocaliser and the 6000-range id 6003, which keeps
        /// RADE failures apart from the farm facade's 4003.
        /// </summary>
        public static void LogRadeAllXmlServicesFailed(string farmName)
        {
            Logger.LogMessage(
                RadeService_XMLService_Log_AllXMLServicesFailed,
                Category,
                MessageType.Error,
                null,
                RadeLocaliser.GetAllXmlServicesFailedMessage(farmName));
        }
        /// <summary>
        /// Warning 4302. Of the three server-address cases, only LogNoServerAddressReturned below
        /// logs at Error.
        /// </summary>
        public static void LogMoreThanOneServerAddressReturned(string serverAddress)
        {
            Logger.LogMessage(
                MPSFarmFacade_MoreThanOneServerAddressReturned,
                Category,
                MessageType.Warning,
                null,
                MPSSourceLocaliser.GetMoreThanOneServerAddressReturnedMessage(serverAddress));
        }

	    /// <summary>
	    /// Warning 4303; the unsupported addresses come in as one preformatted string.
	    /// </summary>
	    public static void LogUnsupportedAddressesReturned(string serverAddress, string unsupportedAddressesStr)
	    {
	        Logger.LogMessage(
	            MPSFarmFacade_UnsupportedAddressReturned,
	            Category,
	            MessageType.Warning,
	            null,
	            MPSSourceLocaliser.GetUnsupportedAddressesReturnedMessage(serverAddress, unsupportedAddressesStr));
	    }

	    /// <summary>
	    /// Error 4304, the only one of the three server-address cases logged as an error.
	    /// </summary>
	    public static void LogNoServerAddressReturned(string serverAddress)
	    {
	        Logger.LogMessage(
	            MPSFarmFacade_NoServerAddressReturned,
	            Category,
	            MessageType.Error,
	            null,
	            MPSSourceLocaliser.GetNoServerAddressReturnedMessage(serverAddress));
	    }

        /// <summary>
        /// Builds the message into a local first, then logs it as Warning 9001.
        /// </summary>
        public static void LogLeasingModePreventingLaunch(string serverAddress)
        {
            var _message = MPSSourceLocaliser.GetLeasingModePreventingLaunchMessage(serverAddress);
            Logger.LogMessage(
                LeasingModePreventingLaunch,
                Category,
                MessageType.Warning,
                null,
                _message);
        }

	    /// <summary>
	    /// Error 2501. Unlike its neighbours, this id comes from the 2500 block rather than the
	    /// 4300 farm facade block.
	    /// </summary>
	    public static void LogVdaLogonDataNotAccepted(string serverAddress)
	    {
            Logger.LogMessage(
                VdaLogonDataNotAccepted,
                Category,
                MessageType.Error,
                null,
                MPSSourceLocaliser.VdaLogonDataNotAcceptedMessage(serverAddress));
	    }

	    /// <summary>
	    /// Error 4306; both the server address and the preference go into the text.
	    /// </summary>
	    public static void LogNoUdpAddressReturned(string serverAddress, string preference)
	    {
	        Logger.LogMessage(
	            MPSFarmFacade_NoUdpAddressReturned,
	            Category,
	            MessageType.Error,
	            null,
	            MPSSourceLocaliser.GetNoUdpAddressReturnedMessage(serverAddress, preference));
	    }

	    /// <summary>
	    /// Error 4307. It takes the same two arguments as LogNoUdpAddressReturned and differs only
	    /// in its id and localiser method.
	    /// </summary>
	    public static void LogUnrecognisedUdpAddressPreference(string serverAddress, string preference)
	    {
	        Logger.LogMessage(
	            MPSFarmFacade_UnrecognisedUdpAddressPreference,
	            Category,
	            MessageType.Error,
	            null,
	            MPSSourceLocaliser.GetUnrecognisedUdpAddressPreferenceMessage(serverAddress, preference));
	    }

	    /// <summary>
	    /// Warning 4308; the zone id is the only input to the text.
	    /// </summary>
	    public static void LogRequiredZonesFailedOrMissingFromConfiguration(string zoneId)
	    {
	        Logger.LogMessage(
	            MPSFarmFacade_RequiredZonesFailedOrMissingFromConfiguration,
	            Category,
	            MessageType.Warning,
	            null,
	            MPSSourceLocaliser.GetRequiredZonesFailedOrMissingFromConfigurationMessage(zoneId));
	    }
	}
}
