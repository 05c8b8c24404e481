using System;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.DeliveryServices.Authentication.Services.Framework.Diagnostics
{
    /// <summary>
    /// The event log entries of the authentication service's framework.
    /// </summary>
    [LoggingConstantsClass]
    public static class AuthFrameworkLogger
    {
        [LoggingCategory("Obrotro Authentication Service Framework")]
        public static readonly short AuthenticationFrameworkCategory = 1002;

        private const short ChoiceRequestFilterNotFoundCode = 1;

        /// <summary>
        /// A protocol's configured request filter could not be created.
        /// </summary>
        public static void ChoiceRequestFilterNotFound(string protocol, string requestFilter, Exception ex)
        {
            AuthTracer.Tracer.WriteError("The request filter: {0} of protocol: {1} could not be created: {2}", requestFilter, protocol, ex);
            Logger.LogMessage(ChoiceRequestFilterNotFoundCode, AuthenticationFrameworkCategory, MessageType.Warning, ex,
                string.Format("The request filter: {0} of the authentication protocol: {1} could not be created; the protocol is not offered.", requestFilter, protocol));
        }
    }
}
