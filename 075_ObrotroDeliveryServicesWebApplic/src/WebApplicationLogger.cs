/*
 * Central event-log helpers for the web application: each method sends a fixed event id, the Web
 * Application category, a severity and a localized resource message to Logger.LogMessage, with the
 * exception attached where one is passed in.
 */
using System;

using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.WebApplication.Properties;

namespace Obrotro.DeliveryServices.WebApplication
{
    [LoggingConstantsClass]
    public static class WebApplicationLogger
    {
        [LoggingCategory("Web Application")]
        public static readonly short WebApplicationCategory = 1;

        /// <summary>
        /// Event ids 1 to 4 within category 1; changing them alters the ids that recorded events
        /// carry.
        /// </summary>
        public static readonly short ApplicationStartingId = 1;
        public static readonly short ApplicationStoppingId = 2;
        public static readonly short FailedToParseRoutesId = 3;
        public static readonly short StartupInitializationErrorId = 4;

        internal static void ApplicationStarted()
        {
            Logger.LogMessage(ApplicationStartingId, WebApplicationCategory, MessageType.Information, null,
                Resources.WebApplicationStarting);
        }

        internal static void ApplicationStopping()
        {
            Logger.LogMessage(ApplicationStoppingId, WebApplicationCategory, MessageType.Information, null,
                Resources.WebApplicationStopping);
        }

        /// <summary>
        /// Route and startup failures are logged as warnings with the exception attached; the
        /// caller rethrows afterward.
        /// </summary>
        internal static void FailedToParseRoutes(Exception ex)
        {
            Logger.LogMessage(FailedToParseRoutesId, WebApplicationCategory, MessageType.Warning, ex, Resources.FailedToParseRoutes);
        }

        internal static void StartupInitializationError(Exception ex)
        {
            Logger.LogMessage(StartupInitializationErrorId, WebApplicationCategory, MessageType.Warning, ex, Resources.StartupInitializationError);
        }
    }
}
