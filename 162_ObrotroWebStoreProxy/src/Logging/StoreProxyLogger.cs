/*
 * Writes the store proxy's failure and warning events to a TraceSource through CommonLogger, each
 * under the shared category 3003 and its own event id. Each method takes a message format from the
 * resources and fills in context values where it has any. It then passes the id, category,
 * severity and exception along. All cases except the missing service record are logged as errors.
 */
using System;
using System.Diagnostics;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.Web.DeliveryServicesProxy.Logging;
using Obrotro.Web.StoreProxy.Properties;

namespace Obrotro.Web.StoreProxy.Logging
{
    [LoggingConstantsClass]
    public class StoreProxyLogger
    {
        private readonly CommonLogger _logger;

        /// <summary>
        /// Every message written by this class carries this category id.
        /// </summary>
        [LoggingCategory("WebReceiver Store Proxy")]
        public static readonly short StoreProxyLoggerCategoryId = 3003;

        /// <summary>
        /// Event ids 1 to 17 are each unique within the category; the methods below use them in a
        /// different order from these declarations, for example power off uses 14.
        /// </summary>
        public static readonly short ListFailureId = 1;
        public static readonly short IconFailureId = 2;
        public static readonly short LaunchStatusFailureId = 3;
        public static readonly short LaunchIcaFailureId = 4;
        public static readonly short PreLaunchFailureId = 5;
        public static readonly short SubscriptionFailureId = 6;
        public static readonly short FailureToGetTokenOrChallengeId = 7;
        public static readonly short FailureToGetIconId = 8;
        public static readonly short FailureToPersistIconInCacheId = 9;
        public static readonly short ListAvailableSessionsFailureId = 10;
        public static readonly short LaunchSessionsFailureId = 11;
        public static readonly short DisconnectSessionsFailureId = 12;
        public static readonly short LogoffSessionsFailureId = 13;
        public static readonly short PowerOffFailureId = 14;
        public static readonly short NoServiceRecordAvailableId = 15;
        public static readonly short AssignDesktopFailureId = 16;
        public static readonly short AppShortcutLaunchValidationFailureId = 17;

        /// <summary>
        /// Each logger wraps the given source in its own CommonLogger, so events reach whatever
        /// listeners that TraceSource has.
        /// </summary>
        public StoreProxyLogger(TraceSource traceSource)
        {
            _logger = new CommonLogger(traceSource);
        }

        public void LogListFailure(Exception exception)
        {
            // The resource text goes in unformatted; the exception is handed to CommonLogger as a
            // separate argument rather than merged into the message.
            string format = Resources.ListFailureMessage;
            _logger.LogMessage(ListFailureId, StoreProxyLoggerCategoryId, MessageType.Error, exception, format);
        }

        public void LogIconFailure(Exception exception)
        {
            string format = Resources.IconFailureMessage;
            _logger.LogMessage(IconFailureId, StoreProxyLoggerCategoryId, MessageType.Error, exception, format);
        }

        public void LogLaunchStatusFailure(Exception exception)
        {
            string format = Resources.LaunchStatusFailureMessage;
            _logger.LogMessage(LaunchStatusFailureId, StoreProxyLoggerCategoryId, MessageType.Error, exception, format);
        }

        public void LogLaunchIcaFailure(Exception exception)
        {
            string format = Resources.LaunchIcaFailureMessage;
            _logger.LogMessage(LaunchIcaFailureId, StoreProxyLoggerCategoryId, MessageType.Error, exception, format);
        }

        public void LogPowerOffFailure(Exception exception)
        {
            string format = Resources.PowerOffFailureMessage;
            _logger.LogMessage(PowerOffFailureId, StoreProxyLoggerCategoryId, MessageType.Error, exception, format);
        }

        /// <summary>
        /// Desktop assignment failures use id 16 and follow the same unformatted pattern as
        /// LogListFailure.
        /// </summary>
        public void LogAssignDesktopFailure(Exception exception)
        {
            string format = Resources.AssignDesktopFailureMessage;
            _logger.LogMessage(AssignDesktopFailureId, StoreProxyLoggerCategoryId, MessageType.Error, exception, format);
        }

        public void LogPreLaunchFailure(Exception exception)
        {
            string format = Resources.PreLaunchFailureMessage;
            _logger.LogMessage(PreLaunchFailureId, StoreProxyLoggerCategoryId, MessageType.Error, exception, format);
        }

        public void LogSubscriptionFailure(Exception exception)
        {
            string format = Resources.SubscriptionFailureMessage;
            _logger.LogMessage(SubscriptionFailureId, StoreProxyLoggerCategoryId, MessageType.Error, exception, format);
        }

        public void LogFailureToGetTokenOrChallenge(Exception exception, Uri uri)
        {
            string format = Resources.FailureToGetTokenOrChallengeMessage;
            // The URI fills placeholder {0}; a resource format using any higher placeholder would
            // make string.Format throw FormatException here, before anything is logged.
            var message = string.Format(format, uri);

            _logger.LogMessage(FailureToGetTokenOrChallengeId, StoreProxyLoggerCategoryId, MessageType.Error, exception, message);
        }

        public void LogGetIconFromDSFailure(string resourceId, string iconId, string iconUrl, Exception exception)
        {
            string format = Resources.FailureToGetIconFromDSMessage;
            // Arguments map to {0} resource id, {1} icon id and {2} icon URL, in that order, so
            // the resource text must use those positions.
            var message = string.Format(format, resourceId, iconId, iconUrl);

            // Uses id 8, separate from the id 2 that LogIconFailure uses, so the two icon failures
            // can be told apart in the log.
            _logger.LogMessage(FailureToGetIconId, StoreProxyLoggerCategoryId, MessageType.Error, exception, message);
        }

        public void LogIconPersistenceException(Exception iconPersistenceException)
        {
            string format = Resources.FailureToPersistIcon;
            // Id 9 marks failures to store an icon in the cache, as distinct from failures to
            // fetch one.
            _logger.LogMessage(FailureToPersistIconInCacheId, StoreProxyLoggerCategoryId, MessageType.Error, iconPersistenceException, format);
        }
        /// <summary>
        /// App shortcut launch validation failures are logged under id 17, the highest id in the
        /// category.
        /// </summary>
        public void LogAppShortcutLaunchValidationFailure(Exception exception)
        {
            string format = Resources.AppShortcutLaunchValidationFailureMessage;
            _logger.LogMessage(AppShortcutLaunchValidationFailureId, StoreProxyLoggerCategoryId, MessageType.Error, exception, format);
        }
        /// <summary>
        /// The four session methods use ids 10 to 13, in list, launch, disconnect and logoff order.
        /// </summary>
        public void LogListAvailableSessionsFailure(Exception exception)
        {
            string format = Resources.ListAvailableSessionsFailure;
            _logger.LogMessage(ListAvailableSessionsFailureId, StoreProxyLoggerCategoryId, MessageType.Error, exception, format);
        }

        public void LogLaunchSessionsFailure(Exception exception)
        {
            string format = Resources.LaunchSessionsFailure;
            _logger.LogMessage(LaunchSessionsFailureId, StoreProxyLoggerCategoryId, MessageType.Error, exception, format);
        }
        public void LogDisconnectSessionsFailure(Exception exception)
        {
            string format = Resources.DisconnectSessionsFailure;
            _logger.LogMessage(DisconnectSessionsFailureId, StoreProxyLoggerCategoryId, MessageType.Error, exception, format);
        }
        public void LogLogoffSessionsFailure(Exception exception)
        {
            string format = Resources.LogoffSessionsFailure;
            _logger.LogMessage(LogoffSessionsFailureId, StoreProxyLoggerCategoryId, MessageType.Error, exception, format);
        }

        public void LogNoServiceRecordAvailable()
        {
            string format = Resources.NoServiceRecordAvailable;
            // Logged as a warning with no exception, since it reports a missing setting rather
            // than a caught failure. The cast gives the null the same Exception type that the
            // other calls pass.
            _logger.LogMessage(NoServiceRecordAvailableId, StoreProxyLoggerCategoryId, MessageType.Warning, (Exception)null, format);
        }
    }
}
