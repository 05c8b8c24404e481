/*
 * Serves the proxy's home endpoints: empty replies for Index and KeepAlive, cloud customer CSS, a
 * trigger that reruns discovery, and the client settings XML. Configuration is the main path. It
 * parses the configured clientSettings template into a new document and edits it in place: session
 * timeout and browser languages, plugin assistant paths and versions from application state,
 * pruning of the plugins list, a snapshot of feature toggles, and receiver and cloud launch
 * settings. It then returns the clientSettings element with the client config namespace written
 * in. Any exception on that path is logged and answered with a 500.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using System.Xml;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Web.Helpers;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.Web.DeliveryServicesProxy.Config.Server;
using Obrotro.Web.DeliveryServicesProxy.Logging;
using Obrotro.Web.DeliveryServicesProxy;
using Obrotro.Web.Proxy.Filters;
using Obrotro.Web.Proxy.Utilities;
using Obrotro.Web.StoreProxy.Controllers;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.Web.DeliveryServicesProxy.Controllers
{
    [IsUsingHttps]
    [CsrfToken]
    [HandleError]
    [OutputCache(CacheProfile = "NoCache")]
    [EncodingFilter]
    public class HomeController : BaseRfwController
    {
        private static readonly TraceSource HomeTraceSource = new TraceSource("Obrotro.Web.DeliveryServicesProxy.Home");
        private static readonly WebReceiverLogger Logger = new WebReceiverLogger(HomeTraceSource);

        /// <summary>
        /// Injected into the root start tag of the Configuration reply by text replacement.
        /// </summary>
        private const string ClientConfigNamespace = "http://delivery-services.example/webAPI/2-6/clientConfig";

        private const string FeatureTogglesTag = "featureToggles";

        /// <summary>
        /// Builds a featureToggles element holding one feature child per toggle, with name and
        /// enabled attributes. enabled comes from bool.ToString, so a toggle "X" that is on yields
        /// name="X" enabled="True".
        /// </summary>
        private XmlNode ConstructFeatureToggleNode(XmlDocument document)
        {
            // Created by the document but not attached here; the caller decides whether to append
            // it.
            XmlNode featureTogglesNode = document.CreateElement(FeatureTogglesTag);

            IFeatureToggleState featureToggleState = ServiceLocation.GetInstance<IFeatureToggleState>();

            ReadOnlyDictionary<string, FeatureState> featureStates = featureToggleState.GetFeatureStatesSnapshot();

            // An empty snapshot returns null, so the caller leaves the element out instead of
            // sending an empty one.
            if(!featureStates.Any())
            {
                return null;
            }

            foreach (var featureState in featureStates)
            {
                XmlNode featureNode = document.CreateElement("feature");

                XmlAttribute nameAttribute = document.CreateAttribute("name");
                nameAttribute.Value = featureState.Key;

                XmlAttribute enabledAttribute = document.CreateAttribute("enabled");
                enabledAttribute.Value = featureState.Value.IsEnabled.ToString();

                featureNode.Attributes.Append(nameAttribute);
                featureNode.Attributes.Append(enabledAttribute);

                featureTogglesNode.AppendChild(featureNode);
            }

            return featureTogglesNode;
        }


        /// <summary>
        /// Excluded from the class-level HTTPS and CSRF filters, so it answers without either
        /// check.
        /// </summary>
        [ExcludeFilter(typeof(IsUsingHttpsAttribute))]
        [ExcludeFilter(typeof(CsrfTokenAttribute))]
        public ActionResult Index()
        {
            // no content
            return new EmptyResult();
        }

        [ExcludeFilter(typeof(IsUsingHttpsAttribute))]
        [ExcludeFilter(typeof(CsrfTokenAttribute))]
        public async Task<ActionResult> CloudStyle()
        {
            // CSS is produced only for cloud requests. A non-cloud request, a null user style or
            // empty generated CSS all give an empty result.
            if (IsCloud)
            {
                ICloudUserStyle cloudStyle = CloudCustomerData.UserStyle;
                string cssContent = cloudStyle == null ? "" : CloudUserStyleGenerator.GenerateCss(cloudStyle);

                if (string.IsNullOrEmpty(cssContent))
                {
                    return new EmptyResult();
                }

                return Content(cssContent, "text/css");
            }

            return new EmptyResult();
        }

        /// <summary>
        /// Runs under the class filters. A discovery failure is logged and answered with a 500
        /// instead of reaching HandleError.
        /// </summary>
        public ActionResult RunDiscovery()
        {
            try
            {
                ConfigLoader.Discovery.RunDiscovery();
                return new EmptyResult();
            }
            catch (Exception exception)
            {
                Logger.LogRunDiscoveryFailure(exception);
                return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
            }
        }
        
        [AcceptVerbs(HttpVerbs.Post)]
        [StrictTransportSecurityFilter]
        public ActionResult Configuration()
        {
            HomeTraceSource.TraceEvent(TraceEventType.Verbose, 0, "Configuration Action called.");

            try
            {
                // A missing configuration is thrown into the outer catch, so it is logged and
                // answered with a 500.
                if (ConfigLoader.Configuration.GetConfiguration() == null)
                {
                    throw new ConfigurationErrorsException("No configuration file loaded");
                }

                // The template string is parsed into a new document on each request, so the edits
                // below change only this request's copy.
                string templateFile = ConfigLoader.Configuration.GetClientSettings().Xml;

                var document = new XmlDocument();
                document.LoadXml(templateFile);
                // The search runs from the document root and takes the first clientSettings
                // element found.
                var clientSettingsNode = document.SelectSingleNode("//clientSettings") as XmlNode;

                if (clientSettingsNode == null)
                {
                    throw new ConfigurationErrorsException("Missing clientSettings");
                }

                // add the session timeout details
                string sessionTimeout = Session.Timeout.ToString();
                // Languages are joined with commas, e.g. ["en-US","fr;q=0.8"] gives
                // "en-US,fr;q=0.8". Null or none leaves the userLanguages attribute off.
                string[] userLanguages = Request.UserLanguages;
                string sessionUserLanguagesString = userLanguages == null || userLanguages.Length == 0 ? null : string.Join(",", userLanguages);
                try
                {
                    XmlElement sessionNode = document.CreateElement("session");
                    if (!string.IsNullOrEmpty(sessionTimeout))
                    {
                        sessionNode.SetAttribute("timeout", sessionTimeout);
                    }
                    if (!string.IsNullOrEmpty(sessionUserLanguagesString))
                    {
                        sessionNode.SetAttribute("userLanguages", sessionUserLanguagesString);
                    }
                    // The session element is added only if it got an attribute. PrependChild makes
                    // it the first child of clientSettings.
                    if (sessionNode.HasAttributes)
                    {
                        clientSettingsNode.PrependChild(sessionNode);
                    }
                }
                catch (Exception exception)
                {
                    // A failure here has its own log entry that carries the timeout and languages,
                    // then a 500.
                    Logger.LogSessionSettingsFailure(exception, sessionTimeout, sessionUserLanguagesString);
                    return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
                }

                // add the tag for the plugin assistant
                string win32Path = HttpContextBaseUtilities.Current.Application["Win32Path"] as string;
                string win32Version = HttpContextBaseUtilities.Current.Application["Win32Version"] as string;
                // A path beginning with // searches the whole document even when called on
                // clientSettingsNode. The template must have pluginAssistant with win32 and macOS
                // children, each carrying a path attribute. Otherwise the null dereference goes to
                // the outer catch and yields a 500.
                var pluginAssistantNode = clientSettingsNode.SelectSingleNode("//pluginAssistant") as XmlNode;
                var winNode = pluginAssistantNode.SelectSingleNode("win32");
                winNode.Attributes["path"].Value = win32Path;
                // A version attribute is added only when application state holds a non-empty
                // version.
                if (!string.IsNullOrEmpty(win32Version))
                {
                    XmlAttribute version = document.CreateAttribute("version");
                    version.Value = win32Version;
                    winNode.Attributes.Append(version);
                }
                string macOsPath = HttpContextBaseUtilities.Current.Application["MacOSPath"] as string;
                string macOsVersion = HttpContextBaseUtilities.Current.Application["MacOSVersion"] as string;
                var macOsNode = pluginAssistantNode.SelectSingleNode("macOS");
                macOsNode.Attributes["path"].Value = macOsPath;
                if (!string.IsNullOrEmpty(macOsVersion))
                {
                    XmlAttribute version = document.CreateAttribute("version");
                    version.Value = macOsVersion;
                    macOsNode.Attributes.Append(version);
                }
                // if there aren't any plug-ins available, disable plug-in assistant
                if (string.IsNullOrEmpty(macOsPath) && string.IsNullOrEmpty(win32Path))
                {
                    // With neither a Windows nor a macOS path, the assistant is marked disabled.
                    // This needs an existing enabled attribute on pluginAssistant.
                    pluginAssistantNode.Attributes["enabled"].Value = "false";
                }

                var html5AssistantNode = pluginAssistantNode.SelectSingleNode("html5");
                // The html5 entry is checked only if it has enabled and launchURL attributes and
                // enabled is not "Off" in any letter case. Then, with no Html5Path in application
                // state, it is switched Off and its launchURL cleared.
                if (html5AssistantNode.Attributes["enabled"] != null 
                    && !html5AssistantNode.Attributes["enabled"].Value.Equals("Off",StringComparison.OrdinalIgnoreCase)
                    && html5AssistantNode.Attributes["launchURL"] != null)
                {
                    string html5Path = HttpContextBaseUtilities.Current.Application["Html5Path"] as string;
                    if (string.IsNullOrEmpty(html5Path))
                    {
                        html5AssistantNode.Attributes["launchURL"].Value = "";
                        html5AssistantNode.Attributes["enabled"].Value = "Off";
                    }
                }
                // add the tag for the plugins module

                // always remove the clear node
                var pluginParent = document.SelectSingleNode("//plugins") as XmlNode;
                // The template must contain a plugins element. A clear child is always dropped
                // from the reply.
                XmlNode clearNode = pluginParent.SelectSingleNode("clear");
                if (clearNode != null)
                {
                    pluginParent.RemoveChild(clearNode);
                }
                // XPath for the available plugins
                var nodes = pluginParent.SelectNodes("plugin");
                // With no plugin children left, the whole plugins element is removed. This
                // requires plugins to be a direct child of clientSettings, since RemoveChild
                // throws for a node it does not own.
                if (nodes == null || nodes.Count == 0)
                {
                    // no plugins found, so disable plugins module
                    clientSettingsNode.RemoveChild(pluginParent);
                }

                // Null when no toggles exist, so no featureToggles element is added in that case.
                XmlNode featureToggleNode = ConstructFeatureToggleNode(document);
                
                if(featureToggleNode != null)
                {
                    clientSettingsNode.AppendChild(ConstructFeatureToggleNode(document));
                }

                ServerSettings serverSettings = ConfigLoader.Configuration.GetServerSettings();

                // The receiver is turned off and its download URL blanked only once endpoints are
                // initialized and no service record was found. Before initialization the template
                // values stay as they are.
                if (serverSettings.EndpointsInitialized && serverSettings.ServiceRecord == null)
                {
                    HomeTraceSource.TraceEvent(TraceEventType.Warning, 0, 
                        "Local Receiver configuration not found."
                        );

                    // Disabling if no local receivers are found
                    var receiverConfigurationNode = clientSettingsNode.SelectSingleNode("//receiverConfiguration");
                    receiverConfigurationNode.Attributes["enabled"].Value = "false";
                    receiverConfigurationNode.Attributes["downloadURL"].Value = "";
                }

                if (IsCloud)
                {
                    // Setting the Cloud App Launch toggle
                    var userInterfaceNode = clientSettingsNode.SelectSingleNode("//userInterface");
                    // The value is "true" only when cloud preferences exist and auto launch is
                    // enabled; in every other case it is "false".
                    userInterfaceNode.Attributes["autoLaunchDesktop"].Value = CloudCustomerData.Preferences != null
                        ? CloudCustomerData.Preferences.AutoLaunchDesktopEnabled
                            ? "true"
                            : "false"
                        : "false";
                }

                HomeTraceSource.TraceEvent(TraceEventType.Verbose, 0, "Configuration Action completed.");

                // The replacement matches the literal text "<clientSettings>". If the serialized
                // start tag carries attributes, it does not match and no namespace is added.
                string updatedXml = clientSettingsNode.OuterXml.Replace(
                    "<clientSettings>",
                    String.Format("<clientSettings xmlns='{0}'>", ClientConfigNamespace)
                    );

                return Content(updatedXml, "application/xml");
            }
            catch (Exception exception)
            {
                Logger.LogGenericConfigurationRequestError(exception);
                return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
            }
        }
        
        /// <summary>
        /// Accepts HEAD only and returns an empty body.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Head)]
        public ActionResult KeepAlive()
        {
            // no content
            return new EmptyResult();
        }
    }
}
