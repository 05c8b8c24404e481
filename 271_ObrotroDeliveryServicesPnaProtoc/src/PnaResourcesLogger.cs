/*
 * Writes error and warning entries under category 2503. The message text comes from
 * PnaResourcesLocaliser or from the resource strings. Each method first builds its formatted
 * message and then passes an event code, the category, a severity, an optional exception and that
 * message to Logger.LogMessage. The methods keep no state, and their callers supply only the
 * request data or exception to report.
 */
using System;
using System.Xml.Serialization;

using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;

using Obrotro.DeliveryServices.PnaProtocol.Resources.Properties;

using NFuseProtocol;
using PNAgentProtocol;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
    /// <summary>Produces log entries by insulating logging calls from localisation and historical logging message changes.</summary>
    [LoggingConstantsClassAttribute]
    internal class PnaResourcesLogger
    {
        #region Logger Categories
        // Each logger category constant should be unique
        [LoggingCategory("Pna Protocol Resources Support")]
        public static readonly short PnaProtocolResourcesCategory = 2503;
        #endregion

        /// <summary>
        /// Event codes sit within PnaProtocolResourcesCategory and are passed as the first argument
        /// to Logger.LogMessage.
        /// </summary>
        public static readonly short XmlMarshallingFailureCode = 1;
        public static readonly short XmlMarshallingTypeErrorCode = 2;
        public static readonly short XmlMarshallingErrorCode = 3;
        public static readonly short EnumerateErrorCode = 4;
        public static readonly short EmptyLocalSidLookupWarningCode = 5;

        /// <summary>
        /// The localiser keeps only the first 512 characters of body, so a 2000-character body logs
        /// 512 characters. No exception is attached to this entry.
        /// </summary>
        internal static void XmlMarshallingFailure(Type marshallerType, string body)
        {
            string message = PnaResourcesLocaliser.GetXmlMarshallingFailureMessage(marshallerType, body);
            Logger.LogMessage(XmlMarshallingFailureCode, PnaProtocolResourcesCategory, MessageType.Error, null, message);
        }

        /// <summary>
        /// Both types appear in the entry by their full names, and no exception is attached.
        /// </summary>
        internal static void XmlMarshallingTypeError(Type expected, Type actual)
        {
            string message = PnaResourcesLocaliser.GetXmlMarshallingTypeErrorMessage(expected, actual);
            Logger.LogMessage(XmlMarshallingTypeErrorCode, PnaProtocolResourcesCategory, MessageType.Error, null, message);
        }

        /// <summary>
        /// The message text is fixed, so the details of the failure travel only in the attached
        /// exception.
        /// </summary>
        internal static void XmlMarshallingError(Exception ex)
        {
            string message = PnaResourcesLocaliser.GetXmlMarshallingError();
            Logger.LogMessage(XmlMarshallingErrorCode, PnaProtocolResourcesCategory, MessageType.Error, ex, message);
        }

        /// <summary>
        /// No username is passed, so the localiser falls back to reqData.Credentials.UserName.
        /// </summary>
        internal static void EnumerateError(Exception ex, TRequestAppData reqData)
        {
            string message = PnaResourcesLocaliser.GetEnumerateErrorMessage(reqData);
            Logger.LogMessage(EnumerateErrorCode, PnaProtocolResourcesCategory, MessageType.Error, ex, message);
        }

        internal static void LaunchError(Exception ex, TPNAgentResourceRequest reqData)
        {
            string message = PnaResourcesLocaliser.GetLaunchErrorMessage(reqData);
            Logger.LogMessage(EnumerateErrorCode, PnaProtocolResourcesCategory, MessageType.Error, ex, message);
        }

        internal static void DesktopControlError(Exception ex, MachineControlProtocol.TRequestPowerOffMachine reqData)
        {
            // The entry names the target machine together with the user name taken from the
            // request's credentials.
            string message = PnaResourcesLocaliser.GetDesktopControlErrorMessage(reqData);
            Logger.LogMessage(EnumerateErrorCode, PnaProtocolResourcesCategory, MessageType.Error, ex, message);
        }

        internal static void SessionReconnectError(Exception ex, TRequestReconnectSessionData reqData)
        {
            string message = PnaResourcesLocaliser.GetSessionReconnectErrorMessage(reqData);
            Logger.LogMessage(EnumerateErrorCode, PnaProtocolResourcesCategory, MessageType.Error, ex, message);
        }

        internal static void SmartAccessHttpHeaderError(Exception ex)
        {
            string message = PnaResourcesLocaliser.GetSmartAccessHttpHeaderErrorMessage();
            Logger.LogMessage(EnumerateErrorCode, PnaProtocolResourcesCategory, MessageType.Error, ex, message);
        }

        /// <summary>
        /// Logged as a warning with the user formatted into the resource string, which is read
        /// directly instead of through the localiser.
        /// </summary>
        internal static void LocalSidLookupEmptyWarning(string user)
        {
            Logger.LogMessage(EmptyLocalSidLookupWarningCode, PnaProtocolResourcesCategory, MessageType.Warning, null, String.Format(Properties.Resources.LocalLookupReturnedNoSids, user));
        }
    }
}
