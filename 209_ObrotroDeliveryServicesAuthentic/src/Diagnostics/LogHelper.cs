/*
 * Records a successful authentication twice: once as an information trace and once in the event
 * log. The log entry uses code 1 in category 1030, and its message is formatted from the
 * AuthenticationSucceedFormat resource with the user name.
 */
using System.Security.Principal;

using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;

using SucceedFormat = Obrotro.DeliveryServices.Authentication.HttpBasic.Resources;

namespace Obrotro.DeliveryServices.Authentication.HttpBasic.Diagnostics
{
    [LoggingConstantsClass]
    public class LogHelper
    {
        [LoggingCategory("Http Basic Authentication")]
        public static readonly short HttpBasicAuthenticationCategory = 1030;
        public static short SuccessfulAuthenticationInformationCode = 1;

        public static void LogAuthenticationSuccess(string user)
        {
            TraceHelper.Tracer.WriteInformation("Http Basic Authentication: user: {0} successfully authenticated", user);

            Logger.LogMessage(SuccessfulAuthenticationInformationCode, HttpBasicAuthenticationCategory, MessageType.Information, null, string.Format(SucceedFormat.AuthenticationSucceedFormat, user));
        }
    }

}
