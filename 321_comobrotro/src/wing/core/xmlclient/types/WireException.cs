/*
 * Reports failures of the wire layer itself: unreachable hosts or relays, HTTP error statuses,
 * malformed HTTP or XML, and SSL or SOCKS problems, each named by one of the error id constants. A
 * wire failure can carry a root cause exception and message, and its stack trace text appends the
 * root cause's trace. Logging builds a localised message keyed by "WireException." plus the error
 * id, with five fixed slots followed by the error arguments. When no format is found for the key,
 * a fixed text is used instead.
 */
using System;
using System.Text;
using com.obrotro.wing.core.xmlclient.transactions;
using Private.Logging;

namespace com.obrotro.wing.core.xmlclient.types
{
	public class WireException : XmlClientException
	{
        public const string ErrorId_ServerReadError = "ServerReadError";
        public const string ErrorId_ServerWriteError = "ServerWriteError";
        public const string ErrorId_ConnectionRefused = "ConnectionRefused";
        public const string ErrorId_UnknownHost = "UnknownHost";
        public const string ErrorId_BadHTTPSyntax = "BadHTTPSyntax";
        public const string ErrorId_BadCharlotteSyntax = "BadCharlotteSyntax";
        public const string ErrorId_PrematurePacketEnd = "PrematurePacketEnd";
		public const string ErrorId_HttpErrorPacket = "HttpErrorPacket";
		public const string ErrorId_CharlotteErrorNoServerAvailable = "CharlotteErrorNoServerAvailable";
        public const string ErrorId_CharlotteErrorOther = "CharlotteErrorOther";
        public const string ErrorId_CharlotteErrorVersionMismatch = "CharlotteErrorVersionMismatch";
        public const string ErrorId_CharlotteErrorBadRequest = "CharlotteErrorBadRequest";
        public const string ErrorId_CharlotteErrorParserError = "CharlotteErrorParserError";
        public const string ErrorId_CharlotteErrorServiceUnavailable = "CharlotteErrorServiceUnavailable";
        public const string ErrorId_HttpErrorPacket401 = "HttpErrorPacket401";
        public const string ErrorId_HttpErrorPacket403 = "HttpErrorPacket403";
        public const string ErrorId_HttpErrorPacket404 = "HttpErrorPacket404";
        public const string ErrorId_HttpErrorPacket405 = "HttpErrorPacket405";
        public const string ErrorId_HttpErrorPacket406 = "HttpErrorPacket406";
        public const string ErrorId_HttpErrorPacket411 = "HttpErrorPacket411";
        public const string ErrorId_HttpErrorPacket409 = "HttpErrorPacket409";
        public const string ErrorId_HttpErrorPacket413 = "HttpErrorPacket413";
        public const string ErrorId_HttpErrorPacket503 = "HttpErrorPacket503";
        public const string ErrorId_XmlParserErrorBadXml = "XmlParserErrorBadXml";
        public const string ErrorId_XmlParserErrorGeneric = "XmlParserErrorGeneric";
        public const string ErrorId_XmlParserErrorNoDtd = "XmlParserErrorNoDtd";
        public const string ErrorId_ServerReadErrorSsl = "ServerReadErrorSsl";
        public const string ErrorId_ConnectionFailedSsl = "ConnectionFailedSsl";
        public const string ErrorId_NFuseServerLowerVersion = "NFuseServerLowerVersion";
        public const string ErrorId_UnknownRelayServer = "UnknownRelayServer";
        public const string ErrorId_SslErrorGeneralError = "SslErrorGeneralError";
        public const string ErrorId_SocksErrorGeneralError = "SocksErrorGeneralError";
        public const string ErrorId_CapabilityNotSupported = "CapabilityNotSupported";
        /// <summary>
        /// Shown in slot 0 when a transaction is given but no request class is set.
        /// </summary>
        private const string UnknownRequestClass = "[UnknownRequest]";
        const string MSGPREFIX_WIRE_EXCEPTION = "WireException.";
        public WireException(string errorId)
            : base(errorId)
        { }

        /// <summary>
        /// Arguments are kept as ErrorArguments and appended after the five fixed message slots.
        /// </summary>
        public WireException(string errorId, params object[] args)
            : base(errorId, args)
        { }

        public string RootCauseMessage { get; set; }


        public Exception RootCause { get; set; }

        public override string StackTrace
        {
            get
            {
                String stackTrace = base.StackTrace;
                // Appended with no separator; if this exception was never thrown, base.StackTrace
                // is null and only the root cause part remains.
                if (RootCause != null) { stackTrace += "Root cause: " + RootCause.StackTrace; }
                return stackTrace;
            }
        }

        public bool IsGeneralSslError
        {
            get
            {
                // True for either the SSL or the SOCKS general error id.
                return ErrorId == ErrorId_SslErrorGeneralError || ErrorId == ErrorId_SocksErrorGeneralError;
            }
        }

        /// <summary>
        /// Declared again here, so it hides the base class property: a value set through an
        /// XmlClientException reference is not the one CreateLocalisedMessage reads when no
        /// transaction is given.
        /// </summary>
        public string RequestUrl { get; set; }

        public new void logException(ParsedTransaction transaction)
        {
            // The null status becomes an empty slot 1 in the message.
            logException(transaction, null);
        }

        override public void logException(ParsedTransaction transaction, string xmlServiceStatus)
        {
            string message = CreateLocalisedMessage(transaction, xmlServiceStatus);
            WingPrivateLogger.LogErrorMessage(message);
        }

        public string CreateLocalisedMessage(ParsedTransaction transaction, string xmlServiceStatus)
        {
            object[] args = new object[5 + ErrorArguments.Length];

            // With no transaction, slot 0 is RequestUrl alone; with one, it is the transaction URL
            // plus " [class]", or plus "[UnknownRequest]" with no space, giving
            // "/a[UnknownRequest]".
            args[0] = transaction == null ? RequestUrl : transaction.RequestUrl + (RequestClass == null ? UnknownRequestClass : " [" + RequestClass + "]");
            args[1] = xmlServiceStatus ?? "";
            // Slots 2 and 3 stay empty for wire errors, and slot 4 carries the root cause message
            // when there is one.
            args[2] = "";
            args[3] = "";
            args[4] = RootCauseMessage ?? "";

            for (var i = 0; i < ErrorArguments.Length; i++)
            {
                args[5 + i] = ErrorArguments[i];
            }

            var messageKey = MSGPREFIX_WIRE_EXCEPTION + ErrorId;
            var messageFormat = XmlClientLocaliser.GetString(messageKey);
            // A key with no format falls back to a fixed text, so a wire error id missing from the
            // localisation still logs something.
            var message = string.Format(messageFormat ?? "Unknown error format", args);
            return message;
        }
    }
}
