/*
 * Carries an error id that an XML service returned, together with what the service sent with it:
 * arguments, an internal error type and value, a browser error, suggested resolutions and named
 * properties. logException always records the failed transaction but writes to the log only for
 * ids in the loggable set. The log message comes from a localised format whose key depends on
 * whether an internal error came back, filled with five fixed slots followed by the error
 * arguments. Properties live in a dictionary where a later value for a key replaces an earlier
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using com.obrotro.wing.core.xmlclient.transactions;
using com.obrotro.wing.types;

namespace com.obrotro.wing.core.xmlclient.types
{
	public class TransactionStatusException : XmlClientException, ResolvableException
	{
		const string MSGPREFIX_TRANS_STATUS_EXCEPTION = "TransactionStatusException.";
        /// <summary>
        /// Expands to "TransactionStatusException.IMAError"; it is used whenever both internal
        /// error fields are present, whatever the ErrorId.
        /// </summary>
        const string MSGKEY_IMAERROR = MSGPREFIX_TRANS_STATUS_EXCEPTION + ErrorId_IMAError;

        /// <summary>
        /// Ids outside this set, such as OperationInProgress or the bad-credentials and
        /// password-change ids, are never written by logException.
        /// </summary>
        private static readonly HashSet<string> loggableErrors = new HashSet<string>
        {
            ErrorId_ChangePasswordConsistencyCheck,
            ErrorId_CharlotteErrorUnspecified,
            ErrorId_CharlotteErrorNoAlternateAddress,
            ErrorId_CharlotteAppHostUnreachable,
            ErrorId_WorkspaceControlNotTrusted,
            ErrorId_NotLicensed,
            ErrorId_CharlotteMFServerOverloaded,
            ErrorId_TicketingDisabled,
            ErrorId_Disallowed,
            ErrorId_NotRegistered,
            ErrorId_IMAError,
            ErrorId_UnsupportedAddressType,
            ErrorId_NoAvailableWorkstation,
            ErrorId_ConnectionRefused,
            ErrorId_SidEnumerationDenied,
            ErrorId_SidEnumerationFailed,
            ErrorId_WorkstationInMaintenance,
            ErrorId_NotSupported,
            ErrorId_TimedOut,
            ErrorId_WorkstationInMaintenancePowerOff,
            ErrorId_UserNotFound
        };

        /// <summary>
        /// The returned internal error message, if any
        /// </summary>
        public string InternalError { get; private set; }

        /// <summary>
        /// The returned internal error message type, if any
        /// </summary>
        public string InternalErrorType { get; private set; }

	    /// <summary>
        /// The error returned from the Delivery Controller that is to be displayed to the browser
        /// </summary>
        public string BrowserError { get; private set; }

        public static HashSet<string> LoggableErrors
        {
            // Returns the shared set itself, not a copy, so adding or removing an id through it
            // changes what every instance logs.
            get { return loggableErrors; }
        }

        public const string RETRY_DELAY_HINT = "RetryDelayHint";
		public const string RETRY_REASON = "RetryReason";
		public const string RETRY_KEY = "RetryKey";

		/// <summary>
		/// ErrorId holds these string values, not the constant names, and the localisation key is
		/// built from them: ErrorId_NotPermitted gives the key
		/// "TransactionStatusException.OperationNotPermitted".
		/// </summary>
		public const string ErrorId_ChangePasswordOldInvalid = "ChangePasswordOldInvalid";
        public const string ErrorId_ChangePasswordNewInvalid = "ChangePasswordNewInvalid";
        public const string ErrorId_ChangePasswordFailed = "ChangePasswordFailed";
        public const string ErrorId_CharlotteErrorBadCredentials = "CharlotteErrorBadCredentials";
        public const string ErrorId_CharlotteErrorInvalidLogonHours = "CharlotteErrorInvalidLogonHours";
        public const string ErrorId_CharlotteErrorAccountDisabled = "CharlotteErrorAccountDisabled";
        public const string ErrorId_CharlotteErrorAccountLockedOut = "CharlotteErrorAccountLockedOut";
        public const string ErrorId_CharlotteErrorCredentialsMustChange = "CharlotteErrorCredentialsMustChange";
        public const string ErrorId_CharlotteErrorCredentialsExpired = "CharlotteErrorCredentialsExpired";
        public const string ErrorId_RetryRequired = "RetryRequired";
        public const string ErrorId_ActiveSessionLimitReached = "ActiveSessionLimitReached";
        public const string ErrorId_NotPermitted = "OperationNotPermitted";
        public const string ErrorId_NoMachine = "NoMachineFoundForUser";
        public const string ErrorId_NotFound = "ResourceNotFound";
        public const string ErrorId_OperationInProgress = "OperationInProgress";
        public const string ErrorId_ResourceUnavailable = "ResourceUnavailable";
        public const string ErrorId_AccessDenied = "AccessDeniedToUser";
        public const string ErrorId_UnsupportedClientType = "UnsupportedClientType";
        public const string ErrorId_ChangePasswordConsistencyCheck = "ChangePasswordConsistencyCheck";
        public const string ErrorId_CharlotteErrorUnspecified = "CharlotteErrorUnspecified";
        public const string ErrorId_CharlotteErrorNoAlternateAddress = "CharlotteErrorNoAlternateAddress";
        public const string ErrorId_CharlotteAppHostUnreachable = "CharlotteAppHostUnreachable";
        public const string ErrorId_WorkspaceControlNotTrusted = "WorkspaceControlNotTrusted";
        public const string ErrorId_NotLicensed = "NotLicensed";
        public const string ErrorId_CharlotteMFServerOverloaded = "CharlotteMFServerOverloaded";
        public const string ErrorId_TicketingDisabled = "TicketingDisabled";
        public const string ErrorId_Disallowed = "Disallowed";
        public const string ErrorId_NotRegistered = "NotRegistered";
        public const string ErrorId_IMAError = "IMAError";
        public const string ErrorId_UnsupportedAddressType = "UnsupportedAddressType";
        public const string ErrorId_NoAvailableWorkstation = "NoAvailableWorkstation";
        public const string ErrorId_ConnectionRefused = "ConnectionRefused";
        public const string ErrorId_SidEnumerationDenied = "SidEnumerationDenied";
        public const string ErrorId_SidEnumerationFailed = "SidEnumerationFailed";
        public const string ErrorId_WorkstationInMaintenance = "WorkstationInMaintenance";
        public const string ErrorId_NotSupported = "OperationNotSupported";
        public const string ErrorId_TimedOut = "ServerTimedOut";
        public const string ErrorId_WorkstationInMaintenancePowerOff = "WorkstationInMaintenancePowerOff";
        public const string ErrorId_UserNotFound = "UserNotFound";

		/// <summary>
		/// Only the error id is set here; SuggestedResolutions, the internal error fields and the
		/// properties stay unset.
		/// </summary>
		public TransactionStatusException(string errorId)
			: base(errorId)
		{

		}

        /// <summary>
        /// The error a service answered, with the arguments, internal error, resolutions and values
        /// that came with it.
        /// </summary>
        public TransactionStatusException(string errorId, util.XmlServiceErrorInfo errorInfo)
            : base(errorId, errorInfo.Arguments)
        {
            // errorInfo is already dereferenced in the base call, so it must not be null.
            RequestClass = errorInfo.RequestClass;
            RequestUrl = errorInfo.RequestUrl;
            InternalErrorType = errorInfo.InternalErrorType;
            InternalError = errorInfo.InternalErrorValue;
            BrowserError = errorInfo.BrowserErrorValue;
            // A missing resolution list becomes an empty array, so HasSuggestedResolution can be
            // called on exceptions built this way.
            SuggestedResolutions = errorInfo.SuggestedResolutions ?? new ErrorResolution[0];
            if (errorInfo.Properties != null)
            {
                addProperties(errorInfo.Properties);
            }
        }

        /// <summary>
        /// Keyed by property name; addProperty and addProperties overwrite an existing key instead
        /// of failing on a duplicate.
        /// </summary>
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        /// <summary>
        /// Get properties attached to the exception.
        /// </summary>
        /// <param name="key">name of property to return</param>
        /// <returns>the property value, or null if the property does not exist</returns>
        public object getProperty(string key)
        {
            return properties.GetOrDefault(key);
        }

        /// <summary>
        /// Add a property to be carried with the exception.
        /// </summary>
        /// <param name="key">Name of the property</param>
        /// <param name="value">value of the property</param>
        public  void addProperty(string key, Object value)
	    {
	        properties[key] = value;
	    }

        /// <summary>
        /// Convenience method to map a series of properties into the exception data
        /// </summary>
        /// <param name="map">Map of properties to add into the exception</param>
        public void addProperties(Dictionary<string, object> map)
        {
            foreach (var item in map)
            {
                // Entries are copied one at a time, so a key already present takes the map's
                // value.
                properties[item.Key] = item.Value;
            }
        }

        public bool IsLoggable()
        {
            // An exact, case-sensitive match of ErrorId against the loggable set.
            return loggableErrors.Contains(ErrorId);
        }

	    public override void logException(ParsedTransaction transaction, string xmlServiceStatus)
	    {
            // Set before the loggable check, so FailedTransaction is recorded even for ids that
            // are not logged.
            FailedTransaction = transaction;

            // ErrorId_OperationInProgress exception is on purpose
            // Nothing to log.
            if (!IsLoggable())
            {
                return;
            }

            // Five fixed slots come before the error arguments, so argument i appears as {5+i} in
            // the format; two arguments give a seven-entry array.
            object[] args = new object[5 + ErrorArguments.Length];

            // Slot 0 is the request URL with the request class in brackets, e.g. "/x [Launch]",
            // and empty when there is no transaction.
            args[0] = transaction == null ? "" : transaction.RequestUrl + (RequestClass == null ? "" : " [" + RequestClass + "]");
            args[1] = xmlServiceStatus ?? "";
            args[2] = InternalErrorType ?? "";
            args[3] = InternalError ?? "";
            // Slot 4 stays empty here; WireException puts its root cause message in the same slot.
            args[4] = "";

            for (var i = 0; i < ErrorArguments.Length; i++)
            {
                args[5 + i] = ErrorArguments[i];
            }

            string messageKey;
            // With both internal values present, the IMAError format is used so that slots 2 and 3
            // reach the log; otherwise the key is the prefix plus ErrorId.
            if(InternalErrorType != null && InternalError != null)
            {
                messageKey = MSGKEY_IMAERROR;
            }
            else
            {
                messageKey = MSGPREFIX_TRANS_STATUS_EXCEPTION + ErrorId;
            }

            string message = string.Format(XmlClientLocaliser.GetString(messageKey), args);
            Private.Logging.WingPrivateLogger.LogErrorMessage(message);
        }

        /// <summary>
        /// Filled by the errorInfo constructor and left null by the errorId-only one.
        /// </summary>
        public ErrorResolution[] SuggestedResolutions {get; set; }

        public bool HasSuggestedResolution(ErrorResolution resolution)
        {
            // Membership uses ErrorResolution's default equality, and the array is copied to a
            // list on each call.
            return SuggestedResolutions.ToList().Contains(resolution);
        }
        /// <summary>
        /// Null until logException has run.
        /// </summary>
        public ParsedTransaction FailedTransaction { get; private set; }

    }
}
