/*
 * Turns named web receiver events into calls on one CommonLogger, so each entry reaches both its
 * TraceSource and the shared logger. Every method pairs a fixed event id with category 3002 and a
 * severity, and takes its text from a resource string. Where a method has arguments for the text,
 * string.Format fills the resource's placeholders from them. Methods that receive an exception
 * pass it on so its details reach both sinks; the others pass null.
 */
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.Web.DeliveryServicesProxy.Logging.Properties;
using System;
using System.Diagnostics;

namespace Obrotro.Web.DeliveryServicesProxy.Logging
{
    [LoggingConstantsClassAttribute]
    public class WebReceiverLogger
    {
        /// <summary>
        /// Category id shared by every entry this class writes; the attribute carries the
        /// category's display name.
        /// </summary>
        [LoggingCategory("WebReceiver Core Application")]
        public static readonly Int16 WebReceiverExeCategoryId = 3002;

        /// <summary>
        /// Event ids within the category are not contiguous (the list skips 9, 12 and 16), so a new
        /// event should take a value that no field below already uses.
        /// </summary>
        public static readonly Int16 ApplicationStartId = 1;
        public static readonly Int16 HomeControllerConfigurationActionFailureId = 2;
        public static readonly Int16 GenericConfigurationRequestErrorId = 3;
        public static readonly Int16 MissingPluginId = 4;
        public static readonly Int16 VersionDetectionFailureId = 5;
        public static readonly Int16 MissingHTML5LaunchURLId = 6;
        public static readonly Int16 SessionSettingsFailureId = 7;
        public static readonly Int16 ConfigurationLoadFailureId = 8;
        public static readonly Int16 UnhandledExceptionId = 10;
        public static readonly Int16 MissingDiscoveryServiceUrlId = 11;
        public static readonly Int16 MissingEndpointsServiceUrlId = 13;
        public static readonly Int16 InitializeIconCacheFailureId = 14;
        public static readonly Int16 MissingAuthEndpointsServiceUrlId = 15;
        public static readonly Int16 RunDiscoveryFailureId = 17;
        public static readonly Int16 DataStoreServiceFailureId = 18;

        /// <summary>
        /// One CommonLogger per instance, built around the caller's TraceSource; every public
        /// method writes through it.
        /// </summary>
        private readonly CommonLogger _logger;

        public WebReceiverLogger(TraceSource traceSource)
        {
            _logger = new CommonLogger(traceSource);
        }

        public void LogApplicationStartInfo()
        {
            var message = Resources.ApplicationStartInfoMessage;
            _logger.LogMessage(ApplicationStartId, WebReceiverExeCategoryId, MessageType.INFO, null, message);
        }

        public void LogGenericConfigurationRequestError(Exception ex)
        {
            // ex.Message is read before logging, so a null ex throws NullReferenceException here
            // instead of writing an entry; the full exception is still passed on for the trace
            // text.
            var message = string.Format(Resources.GenericConfigurationRequestErrorMessage, ex.Message);
            _logger.LogMessage(GenericConfigurationRequestErrorId, WebReceiverExeCategoryId, MessageType.ERROR, ex, message);
        }

        public void LogMissingPlugin(string pluginPath, string pluginName)
        {
            var formatString = Resources.MissingWin32PluginMessage;

            // The name is compared case-insensitively with macOS, so MACOS selects the macOS
            // message while any other name, such as Win32, keeps the Win32 message; a null
            // pluginName throws here.
            if (pluginName.Equals("macOS", System.StringComparison.OrdinalIgnoreCase))
            {
                formatString = Resources.MissingMacOSPluginMessage;
            }

            // Only the path is supplied, so a resource string with a placeholder beyond {0} makes
            // string.Format throw FormatException.
            var message = string.Format(formatString, pluginPath);
            _logger.LogMessage(MissingPluginId, WebReceiverExeCategoryId, MessageType.WARNING, null, message);
        }

        public void LogVersionDetectionFailure(string pluginPath)
        {
            var message = string.Format(Resources.VersionDetectionFailureMessage, pluginPath);
            _logger.LogMessage(VersionDetectionFailureId, WebReceiverExeCategoryId, MessageType.WARNING, null, message);
        }

        public void LogMissingHTML5LaunchURL(string pluginPath)
        {
            var message = string.Format(Resources.MissingHTML5LaunchURLMessage, pluginPath);
            _logger.LogMessage(MissingHTML5LaunchURLId, WebReceiverExeCategoryId, MessageType.WARNING, null, message);
        }

        public void LogSessionSettingsFailure(Exception ex, string timeout, string languages)
        {
            // Only timeout and languages fill the resource placeholders; the exception stays out
            // of the formatted text and reaches the log through CommonLogger.
            var message = string.Format(Resources.SessionSettingsFailureMessage, timeout, languages);
            _logger.LogMessage(SessionSettingsFailureId, WebReceiverExeCategoryId, MessageType.ERROR, ex, message);
        }

        public void LogConfigurationLoadFailure(Exception ex)
        {
            var message = Resources.ConfigurationLoadFailureMessage;
            _logger.LogMessage(ConfigurationLoadFailureId, WebReceiverExeCategoryId, MessageType.ERROR, ex, message);
        }

        public void LogUnhandledException(Exception ex)
        {
            var message = Resources.UnhandledExceptionMessage;
            // The message is a fixed resource string, so the cause of the failure is carried only
            // by ex, which CommonLogger appends to the trace text.
            _logger.LogMessage(UnhandledExceptionId, WebReceiverExeCategoryId, MessageType.ERROR, ex, message);
        }

        public void LogMissingDiscoveryServiceUrl()
        {
            var message = Resources.MissingDiscoveryServiceUrlMessage;
            // There is no exception for a missing URL, so null is passed and the trace text is the
            // resource message alone.
            _logger.LogMessage(MissingDiscoveryServiceUrlId, WebReceiverExeCategoryId, MessageType.ERROR, null, message);
        }

        public void LogMissingEndpointsServiceUrl()
        {
            var message = Resources.MissingEndpointsServiceUrlMessage;
            _logger.LogMessage(MissingEndpointsServiceUrlId, WebReceiverExeCategoryId, MessageType.ERROR, null, message);
        }

        public void LogInitializeIconCacheFailure(Exception ex)
        {
            var message = Resources.InitializeIconCacheFailureMessage;
            _logger.LogMessage(InitializeIconCacheFailureId, WebReceiverExeCategoryId, MessageType.ERROR, ex, message);
        }

        public void LogMissingAuthEndpointsServiceUrl()
        {
            var message = Resources.MissingAuthEndpointsServiceUrlMessage;
            _logger.LogMessage(MissingAuthEndpointsServiceUrlId, WebReceiverExeCategoryId, MessageType.ERROR, null, message);
        }

        public void LogRunDiscoveryFailure(Exception ex)
        {
            var message = Resources.RunDiscoveryFailureMessage;
            _logger.LogMessage(RunDiscoveryFailureId, WebReceiverExeCategoryId, MessageType.ERROR, ex, message);
        }

        public void LogDataStoreFailure(Exception ex)
        {
            var message = Resources.DataStoreServiceFailureMessage;
            _logger.LogMessage(DataStoreServiceFailureId, WebReceiverExeCategoryId, MessageType.ERROR, ex, message);
        }
    }
}
