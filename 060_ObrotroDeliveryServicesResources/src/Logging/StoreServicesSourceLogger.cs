/*
 * Records error events for the store-services source through the shared Logger, all under one
 * category and each failure kind under its own event id. The authentication and enumeration
 * methods create their exception themselves and hand it back through an out parameter, so a caller
 * can log, trace and then throw the very object that was logged.
 */
using System;
using System.Net;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource.Logging
{
    [LoggingConstantsClass]
    public static class StoreServicesSourceLogger
    {
        [LoggingCategory("StoreServicesSource")]
        private const short Category = 12347;

        /// <summary>
        /// Event ids separate the failure kinds within Category; LogError uses the default id for
        /// whatever exception the caller passes in.
        /// </summary>
        private const short DefaultEventId = 1;
        private const short AuthenticationErrorEventId = 2;
        private const short EnumerationErrorEventId = 3;
        private const short WebExceptionEventId = 4;

        public static void LogError(Exception exception, string message)
        {
            Logger.LogMessage(DefaultEventId, Category, MessageType.Error, exception, message);
        }
        
        public static void LogAuthenticationFailure(out Exception ex)
        {
            ex = new Exception("Failed to authenticate to the Resource Provider");
            Logger.LogMessage(AuthenticationErrorEventId, Category, MessageType.Error, ex,
                ex.Message);
        }

        public static void LogEnumerationFailure(out Exception ex)
        {
            ex = new Exception("Remote store does not support resource enumeration");
            Logger.LogMessage(EnumerationErrorEventId, Category, MessageType.Error, ex,
                ex.Message);
        }

        public static void LogWebException(WebException ex)
        {
            Logger.LogMessage(WebExceptionEventId, Category, MessageType.Error, ex,
                ex.Message);
        }
    }
}
