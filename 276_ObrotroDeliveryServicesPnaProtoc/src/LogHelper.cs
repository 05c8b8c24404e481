/*
 * Writes this component's event log entries. Every method logs an Error message under the shared
 * category 2502, with its own event code and a resource string as the text. The exception is
 * attached where the caller has one. Both the model binder's failure paths and the change-password
 * paths report through here.
 */
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.PnaProtocol.Authentication.Properties;

namespace Obrotro.DeliveryServices.PnaProtocol.Authentication
{
    using System;

    [LoggingConstantsClass]
    internal class LogHelper
    {
        /// <summary>
        /// The attribute registers this category with the logging framework. Codes 1 to 4 below are
        /// unique within it, so a new event needs a new, unused code.
        /// </summary>
        [LoggingCategory("Pna Protocol Support Authentication")]
        public static readonly short PnaProtocolAuthenticationCategory = 2502;

        public static readonly short AdminProtocolXmlMarshallingFailureCode = 1;
        public static readonly short AdminProtocolXmlMarshallTypeErrorCode = 2;
        public static readonly short AdminProtocolXmlMarshallingErrorCode = 3;
        public static readonly short ChangePasswordErrorCode = 4;

        internal static void AdminProtocolXmlMarshallingFailure()
        {
            Logger.LogMessage(AdminProtocolXmlMarshallingFailureCode, PnaProtocolAuthenticationCategory, MessageType.Error, null,
                Resources.AdminProtocolMarshallingFailure);
        }

        /// <summary>
        /// Both types' FullName values are formatted into the resource text, so neither argument
        /// may be null.
        /// </summary>
        internal static void AdminProtocolXmlMarshallTypeError(Type expected, Type actual)
        {
            Logger.LogMessage(AdminProtocolXmlMarshallTypeErrorCode, PnaProtocolAuthenticationCategory, MessageType.Error, null,
                string.Format(Resources.AdminProtocolXmlMarshallTypeError, expected.FullName, actual.FullName));
        }

        internal static void AdminProtocolXmlMarshallingError(Exception ex)
        {
            Logger.LogMessage(AdminProtocolXmlMarshallingErrorCode, PnaProtocolAuthenticationCategory, MessageType.Error, ex,
                Resources.AdminProtocolMarshallingError);
        }

        /// <summary>
        /// Called from both the logic layer and the controller, so one failure can appear under
        /// code 4 at either level.
        /// </summary>
        internal static void ChangePasswordError(Exception ex)
        {
            Logger.LogMessage(ChangePasswordErrorCode, PnaProtocolAuthenticationCategory, MessageType.Error, ex,
                Resources.ChangePasswordError);
        }
    }
}
