/*
 * Loads the web receiver configuration section and stores it in application state, so later calls
 * share one section object. The section comes from the site's web.config or from a given file.
 * LoadWebConfig also checks the section and uses its communication settings to set up the retry,
 * proxying and forwarded-header helpers. GetConfiguration and the server and client accessors read
 * the stored section, so a load must run first. Discovery later writes endpoint URLs into that
 * same object.
 */
using System;
using Obrotro.Web.DeliveryServicesProxy.Config.Client;
using Obrotro.Web.DeliveryServicesProxy.Config.Server;
using System.Configuration;
using Obrotro.Web.DeliveryServicesProxy.Config;
using System.Web.Configuration;
using System.Web.Hosting;
using Obrotro.Web.DeliveryServicesProxy.Logging;
using System.Diagnostics;
using Obrotro.Web.Proxy.Utilities;
using Obrotro.DeliveryServicesClients.Utilities;
using Obrotro.DeliveryServices.Web.Helpers;

namespace Obrotro.Web.DeliveryServicesProxy.ConfigLoader
{
    public class Configuration
    {
        public const string WIN32_PATH = @"Win32Path";
        public const string WIN32_VERSION = @"Win32Version";
        public const string MACOS_PATH = @"MacOSPath";
        public const string MACOS_VERSION = @"MacOSVersion";
        public const string HTML5_PATH = @"Html5Path";

        private const string CTXS_WEB_RECEIVER_CONFIGURATION_SECTION_PATH = "obrotro.deliveryservices/webReceiver";
        private const string CTXS_CONFIGURATION = "CtxsWebReceiverConfiguration";

        private static readonly TraceSource ConfigTraceSource = new TraceSource("Obrotro.Web.Receiver.Configuration");
        private static readonly WebReceiverLogger Logger = new WebReceiverLogger(ConfigTraceSource);

        public static void LoadWebConfig()
        {
            ConfigTraceSource.TraceEvent(TraceEventType.Verbose, 0, @"Loading web.config.");            
            try
            {
                // If the section is missing, GetSection returns null and the next line throws,
                // which the catch below logs.
                WebReceiverConfigSection section = (WebReceiverConfigSection)WebConfigurationManager.GetSection(CTXS_WEB_RECEIVER_CONFIGURATION_SECTION_PATH);
                section.CheckConfigurationConsistency();
                // The section is stored only once the consistency check returns without throwing,
                // and before the helpers are set up.
                SetConfiguration(section);               
                HttpHelpers.Initialize(section.ServerSettings.Communication.Attempts, section.ServerSettings.Communication.Timeout);
                ProxyingWebRequest.Initialize(section.ServerSettings.Communication.Proxy.Enabled, section.ServerSettings.Communication.Proxy.ProcessName,
                                                                    section.ServerSettings.Communication.Proxy.Port, section.ServerSettings.Communication.Loopback, section.ServerSettings.Communication.LoopbackPortUsingHttp);
                HeadersHelper.InitialiseForwardedHeaders(section.ServerSettings.Communication.ForwardedHeaders.ToList()); 
                
            }
            catch (Exception exception)
            {
                // Failures are logged and not rethrown, and the steps after the failing one are
                // skipped. The application therefore carries on, possibly with no stored section
                // or with helpers left uninitialised.
                Logger.LogConfigurationLoadFailure(exception);
            }

            ConfigTraceSource.TraceEvent(TraceEventType.Verbose, 0, @"Completed loading web.config.");
        }

                
        /// <summary>
        /// Opens any config file as a mapped exe configuration and stores its section as
        /// LoadWebConfig does, but without the consistency check or helper setup. It returns the
        /// whole Configuration so the caller can read other sections; a file without the section
        /// stores null.
        /// </summary>
        public static System.Configuration.Configuration ReadConfigurationFromFile(string configFilePath)
        {
            var fileMap = new ExeConfigurationFileMap { ExeConfigFilename = configFilePath };
            var configuration = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);

            var configSection = (WebReceiverConfigSection)configuration.GetSection(CTXS_WEB_RECEIVER_CONFIGURATION_SECTION_PATH);
            SetConfiguration(configSection);
            return configuration;
        }

        public static WebReceiverConfigSection GetConfiguration()
        {
            // Reads whatever SetConfiguration last stored under the shared application key, so
            // every caller gets the same section object, including the URLs Discovery added to it.
            return ((WebReceiverConfigSection) HttpContextBaseUtilities.Current.Application[CTXS_CONFIGURATION]);
        }
        
        private static void SetConfiguration(WebReceiverConfigSection configuration)
        {
            HttpContextBaseUtilities.Current.Application[CTXS_CONFIGURATION] = configuration;
        }

        public static ServerSettings GetServerSettings()
        {
            return GetConfiguration().ServerSettings;
        }

        public static ClientSettings GetClientSettings()
        {
            return GetConfiguration().ClientSettings;
        }

    }
} 
