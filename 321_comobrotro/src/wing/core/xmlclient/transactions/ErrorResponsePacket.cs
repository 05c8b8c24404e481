/*
 * Turns an error reported by an XML service into a thrown XmlClientException. The static
 * constructor fills a table once, mapping each service error id to an exception kind, either
 * WireException or TransactionStatusException, and to the id given to that exception. handleError
 * looks up the id, builds the exception, copies the request class and URL onto it and throws it.
 * Ids that are absent from the table become a generic WireException.
 */
using System;
using System.Collections.Generic;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.core.xmlclient.util;
using Obrotro.DeliveryServices.WingImpl.Adaptors;

namespace com.obrotro.wing.core.xmlclient.transactions
{
    public class ErrorResponsePacket
    {
        /// <summary>
        /// Keyed by the exact error string with the default case-sensitive comparer, so
        /// "Bad-Request" would not match "bad-request". Entries are written only while the static
        /// constructor runs.
        /// </summary>
        private static readonly Dictionary<string, ExceptionInfo> errorConversionMap = new Dictionary<String, ExceptionInfo>();

        static ErrorResponsePacket()
        {
            //
            // Transaction Status Exceptions
            //
            addTSExceptionMapping(NFuseDtd.ErrorId_failed_credentials, "CharlotteErrorBadCredentials");
            addTSExceptionMapping(NFuseDtd.ErrorId_unspecified, "CharlotteErrorUnspecified");
            addTSExceptionMapping(NFuseDtd.ErrorId_invalid_logon_hours, "CharlotteErrorInvalidLogonHours");
            addTSExceptionMapping(NFuseDtd.ErrorId_account_disabled, "CharlotteErrorAccountDisabled");
            addTSExceptionMapping(NFuseDtd.ErrorId_account_locked_out, "CharlotteErrorAccountLockedOut");
            addTSExceptionMapping(NFuseDtd.ErrorId_no_alt_address, "CharlotteErrorNoAlternateAddress");
            addTSExceptionMapping(NFuseDtd.ErrorId_must_change_credentials, "CharlotteErrorCredentialsMustChange");
            addTSExceptionMapping(NFuseDtd.ErrorId_expired_credentials, "CharlotteErrorCredentialsExpired");
            addTSExceptionMapping(NFuseDtd.ErrorId_host_unreachable, "CharlotteAppHostUnreachable");
            addTSExceptionMapping(NFuseDtd.ErrorId_not_trusted, "WorkspaceControlNotTrusted");
            addTSExceptionMapping(NFuseDtd.ErrorId_not_licensed, "NotLicensed");
            addTSExceptionMapping(NFuseDtd.ErrorId_disallowed, "Disallowed");
            addTSExceptionMapping(NFuseDtd.ErrorId_mfserver_overloaded, "CharlotteMFServerOverloaded");
            addTSExceptionMapping(NFuseDtd.ErrorId_ticketing_disabled, "TicketingDisabled");
            addTSExceptionMapping(NFuseDtd.ErrorId_retry_required, "RetryRequired");
            addTSExceptionMapping(NFuseDtd.ErrorId_active_session_limit_reached, "ActiveSessionLimitReached");
            addTSExceptionMapping(NFuseDtd.ErrorId_unsupported_address_type, "UnsupportedAddressType");
            addTSExceptionMapping(NFuseDtd.ErrorId_no_available_workstation, "NoAvailableWorkstation");
            addTSExceptionMapping(NFuseDtd.ErrorId_connection_refused, "ConnectionRefused");
            addTSExceptionMapping(NFuseDtd.ErrorId_sid_enumeration_denied, "SidEnumerationDenied");
            addTSExceptionMapping(NFuseDtd.ErrorId_sid_enumeration_failed, "SidEnumerationFailed");
            addTSExceptionMapping(NFuseDtd.ErrorId_workstation_in_maintenance, "WorkstationInMaintenance");
            addTSExceptionMapping(NFuseDtd.ErrorId_not_found, "UserNotFound");
            addTSExceptionMapping(NFuseDtd.ErrorId_unsupported_client_type, "UnsupportedClientType");
            addTSExceptionMapping(NFuseDtd.ErrorId_resource_unavailable, "ResourceUnavailable");
            // Ids with no NFuseDtd constant are registered here as literal strings.
            addTSExceptionMapping("not-permitted", "OperationNotPermitted");
            addTSExceptionMapping("not-supported", "OperationNotSupported");
            addTSExceptionMapping("no-machine", "NoMachineFoundForUser");
            // NFuseDtd.ErrorId_not_found is also "not-found", and the indexer keeps the last
            // value, so this entry replaces the UserNotFound mapping above: "not-found" yields
            // ResourceNotFound.
            addTSExceptionMapping("not-found", "ResourceNotFound");
            addTSExceptionMapping("operation-in-progress", "OperationInProgress");
            addTSExceptionMapping("timed-out", "ServerTimedOut");
            addTSExceptionMapping("in-maintenance-mode", "WorkstationInMaintenancePowerOff");
            addTSExceptionMapping("access-denied", "AccessDeniedToUser");

            //
            // Wire Exceptions
            //
            addWireExceptionMapping(NFuseDtd.ErrorId_no_server, "CharlotteErrorNoServerAvailable");
            // These ids produce a WireException whose only argument is the service error id, not a
            // TransactionStatusException holding the whole error info.
            addWireExceptionMapping(NFuseDtd.ErrorId_version_mismatch, "CharlotteErrorVersionMismatch");
            addWireExceptionMapping(NFuseDtd.ErrorId_bad_request, "CharlotteErrorBadRequest");
            addWireExceptionMapping(NFuseDtd.ErrorId_parser_error, "CharlotteErrorParserError");
            addWireExceptionMapping(NFuseDtd.ErrorId_service_unavailable, "CharlotteErrorServiceUnavailable");
        }

        // This method just converts XML errors to exceptions
        public static void handleError(XmlServiceErrorInfo errorInfo)
        {
            // Always ends by throwing, and errorInfo must not be null because it is read straight
            // away here.
            WingTraceHelper.NetworkTracer.WriteInformation("{0}: errorId = {1}, requestClass = {2}", typeof(ErrorResponsePacket).Name, errorInfo.ErrorId, errorInfo.RequestClass);
            
            XmlClientException e = findMatchingException(errorInfo);       
            // The request class and URL are copied on so that a handler can tell which request
            // failed.
            e.RequestClass = errorInfo.RequestClass;
            e.RequestUrl = errorInfo.RequestUrl;
            throw e;
        }

        private static XmlClientException findMatchingException(XmlServiceErrorInfo errorInfo)
        {
            ExceptionInfo exceptionInfo = null;
            // A null id skips the lookup, because Dictionary throws on a null key; exceptionInfo
            // stays null and the generic branch below runs with a null argument.
            if (errorInfo.ErrorId != null)
            {
                errorConversionMap.TryGetValue(errorInfo.ErrorId, out exceptionInfo);
            }

            XmlClientException ex;
            if (exceptionInfo == null)
            {
                // Example: an unknown id "foo" gives WireException("CharlotteErrorOther",
                // ["foo"]).
                ex = new WireException("CharlotteErrorOther", new string[] { errorInfo.ErrorId });
            }
            else if (exceptionInfo.ExceptionClass.Equals(typeof(WireException)))
            {
                // Example: "bad-request" gives WireException("CharlotteErrorBadRequest",
                // ["bad-request"]).
                ex = new WireException(exceptionInfo.ExceptionId, new string[] { errorInfo.ErrorId });
            }
            else
            {
                // Example: "account-disabled" gives a TransactionStatusException with id
                // "CharlotteErrorAccountDisabled" and the full error info.
                ex = new TransactionStatusException(exceptionInfo.ExceptionId, errorInfo);
            }

            // The raw service id is kept on every result, including the generic fallback.
            ex.XmlErrorId = errorInfo.ErrorId;
            return ex;
        }

        private static void addWireExceptionMapping(string xmlErrorId, string exceptionErrorId)
        {
            // The indexer replaces any earlier entry for the same id instead of throwing.
            errorConversionMap[xmlErrorId] = new ExceptionInfo(typeof(WireException), exceptionErrorId);
        }

        private static void addTSExceptionMapping(string xmlErrorId, string exceptionErrorId)
        {
            errorConversionMap[xmlErrorId] = new ExceptionInfo(typeof(TransactionStatusException), exceptionErrorId);
        }

        /// <summary>
        /// Pairs the exception type to build with its id; both are set only by the constructor.
        /// </summary>
        private class ExceptionInfo
        {
            public ExceptionInfo(Type exceptionClass, String exceptionId)
            {
                ExceptionClass = exceptionClass;
                ExceptionId = exceptionId;
            }
            public Type ExceptionClass { get; private set; }
            public string ExceptionId { get; private set; }
        }
    }
}
