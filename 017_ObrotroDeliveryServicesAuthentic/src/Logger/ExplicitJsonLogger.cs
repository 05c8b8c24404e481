/*
 * Declares the logging category and event code for this service, and writes unexpected exceptions
 * as error entries under them with a resource-supplied message.
 */
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson.Logger
{
    [LoggingConstantsClass]
    internal class ExplicitJsonLogger
    {
        [LoggingCategory("Explicit Json")]
        public static readonly short ExplicitJsonCategory = 1008;

        public static readonly short UnexpectedExceptionCode = 1;

        internal static void LogUnexpectedException(System.Exception ex)
        {
            Obrotro.DeliveryServices.Logging.Common.Logger.LogMessage(UnexpectedExceptionCode, ExplicitJsonCategory, MessageType.Error, ex,
                              Properties.Resources.UnexpectedExceptionMessage);
        }
    }
}
