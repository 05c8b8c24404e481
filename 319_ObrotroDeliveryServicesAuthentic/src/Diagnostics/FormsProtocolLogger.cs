/*
 * Records forms-protocol failures in two places: a trace line through TraceHelper.Tracer and an
 * event through Logger.LogMessage. Each event carries category 1100 and its own code from 1 to 8.
 * Each Log method formats a localized Resources string with the same values it writes to the
 * trace. Credential and label lists are flattened to comma-separated text by one shared
 * aggregation function. The configuration error path writes only the event, with no trace line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Properties;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Diagnostics
{
    [LoggingConstantsClass]
    public class FormsProtocolLogger
    {
        /// <summary>
        /// The category and the codes are passed together to Logger.LogMessage, and each Log method
        /// uses its own code, so a new Log method needs a new distinct code.
        /// </summary>
        [LoggingCategory("Forms Protocol")]
        public static readonly short FormsProtocolCategory = 1100;

        public static readonly short ConfigurationErrorCode = 1;

        public static readonly short KeyExchangeFailedToCreateCipherCode = 2;

        public static readonly short KeyExchangeFailedWrongControllerCode = 3;

        public static readonly short DelegatedFormsDecryptionErrorCode = 4;

        public static readonly short ClientNotMeetMinimumCredentialTypeRequirementsErrorCode = 5;

        public static readonly short ClientNotMeetMinimumLabelTypeRequirementsErrorCode = 6;

        public static readonly short TemplateNotFoundErrorCode = 7;

        public static readonly short FormCreationErrorCode = 8;


        public static void LogConfigurationError(string configurationError)
        {
            // No exception is attached here, and the caller's text is the whole message.
            Logger.LogMessage(ConfigurationErrorCode, FormsProtocolCategory, MessageType.Error, null, configurationError);
        }

        public static void LogKeyExchangeFailedToCreateCipher(string method = null, Exception exception = null)
        {
            // A null or empty method name becomes "<unknown>", so both the trace and the formatted
            // resource string still name something.
            method = String.IsNullOrEmpty(method) ? "<unknown>" : method;
            TraceHelper.Tracer.WriteError("The Key Exchange handler for {0} failed to create the cipher.", method);
            // The exception is traced only when one is supplied, but it is passed to the event
            // either way, even when it is null.
            if (exception != null)
            {
                TraceHelper.Tracer.WriteError("The exception was: {0}", exception);
            }
            Logger.LogMessage(KeyExchangeFailedToCreateCipherCode, FormsProtocolCategory, MessageType.Error, exception, 
                String.Format(Resources.KeyExchangeCipherNotCreatedFormat, method));
        }

        public static void LogKeyExchangeFailedControllerWrongType()
        {
            TraceHelper.Tracer.WriteError("The Key Exchange failed because the associated controller is of the wrong type.\r\nThis is caused by using the [KeyExchange] attribute in a controller that does not implement ICipherHolder.");
            Logger.LogMessage(KeyExchangeFailedWrongControllerCode, FormsProtocolCategory, MessageType.Error, null, 
                Resources.KeyExchangeBadController);
        }

        public static void LogDelegatedFormDecryptionFailure(Exception exception)
        {
            // The exception is written into the trace text through {0} and is also attached to the
            // event.
            TraceHelper.Tracer.WriteError("The decryption of the delegated form body failed. Is there an encryption key mis-match? The associated exception was: {0}", exception);
            Logger.LogMessage(DelegatedFormsDecryptionErrorCode, FormsProtocolCategory, MessageType.Error, exception,
                Resources.DelegatedFormDecryptionFailure);
        }

        /// <summary>
        /// Builds the Aggregate step that adds ", " before an item unless the accumulated text is
        /// still empty. Starting from "", the items "password" and "sms" give "password" and then
        /// "password, sms". Because the check is on the accumulated text, a leading empty item
        /// leaves it "", so ["", "a"] yields "a" with no separator.
        /// </summary>
        private static Func<string, string, string> AggregateCredentials()
        {
            return (current, cred) => current + String.Format("{0}{1}", current == String.Empty ? String.Empty : ", ", cred);
        }

        public static void LogFailedCredentialTypeVerification(IEnumerable<string> requiredCredentialTypes, IEnumerable<string> suppliedCredentialTypes)
        {
            // A null list becomes an empty string, so the message still shows both the Required
            // and the Supplied parts.
            var requiredCred = requiredCredentialTypes != null ? requiredCredentialTypes.Aggregate(String.Empty, AggregateCredentials()) : String.Empty;
            var suppliedCred = suppliedCredentialTypes != null ? suppliedCredentialTypes.Aggregate(String.Empty, AggregateCredentials()) : String.Empty;
            TraceHelper.Tracer.WriteError("The client does not support the minimum credential types required by a form. Required: {0}, Supplied: {1}", requiredCred, suppliedCred);
            Logger.LogMessage(ClientNotMeetMinimumCredentialTypeRequirementsErrorCode, FormsProtocolCategory, MessageType.Error, null, 
                String.Format(Resources.ClientDoesNotMeetMinimumCredentialTypeRequirementsFormat, requiredCred, suppliedCred));
        }

        public static void LogFailedLabelTypeVerification(IEnumerable<string> requiredLabelTypes, IEnumerable<string> suppliedLabelTypes)
        {
            // Label types reuse the credential joiner and produce the same comma-separated layout.
            var requiredLabel = requiredLabelTypes != null ? requiredLabelTypes.Aggregate(String.Empty, AggregateCredentials()) : String.Empty;
            var suppliedLabel = suppliedLabelTypes != null ? suppliedLabelTypes.Aggregate(String.Empty, AggregateCredentials()) : String.Empty;
            TraceHelper.Tracer.WriteError("The client does not support the minimum label types required by a form. Required: {0}, Supplied: {1}", requiredLabel, suppliedLabel);
            Logger.LogMessage(ClientNotMeetMinimumLabelTypeRequirementsErrorCode, FormsProtocolCategory, MessageType.Error, null,
                String.Format(Resources.ClientDoesNotMeetMinimumLabelTypeRequirementsFormat, requiredLabel, suppliedLabel));
        }

        public static void LogTemplateNotFound(string templateName)
        {
            TraceHelper.Tracer.WriteError("Template named: {0} could not be found.", templateName);
            Logger.LogMessage(TemplateNotFoundErrorCode, FormsProtocolCategory, MessageType.Error, null,
                String.Format(Resources.TemplateNotFoundFormat, templateName));
        }

        public static void LogErrorCreatingForm(Exception exception)
        {
            // The exception appears in the trace text and is also passed to the event, which uses
            // a fixed resource message with no format arguments.
            TraceHelper.Tracer.WriteError("The creation of a form failed. The associated exception was: {0}", exception);
            Logger.LogMessage(FormCreationErrorCode, FormsProtocolCategory, MessageType.Error, exception,
                Resources.ExceptionCreatingForm);
        }
    }
}
