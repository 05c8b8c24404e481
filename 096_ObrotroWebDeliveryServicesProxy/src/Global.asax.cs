using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using RouteCollection = System.Web.Routing.RouteCollection;
using System.Xml;
using Castle.MicroKernel.Registration;
using Component = Castle.MicroKernel.Registration.Component;
using Castle.Windsor;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.Web.AuthenticationManager;
using Obrotro.Web.DeliveryServicesProxy.ConfigLoader;
using Obrotro.Web.DeliveryServicesProxy.Logging;
using Obrotro.Web.Proxy.Utilities;
using Obrotro.DeliveryServices.Authentication.Kerberos;
using Obrotro.DeliveryServices.Authentication.Kerberos.Delegated.Client;
using Obrotro.DeliveryServices.Authentication.Kerberos.Delegated.Configuration;
using Obrotro.DeliveryServices.DazzleResources.Contract;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;
using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
using Obrotro.DeliveryServices.Security.Certificates.Configuration.Factories;
using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Abstractions;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Cryptography.Algorithm;
using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Factories;
using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Interfaces;
using Obrotro.DeliveryServices.Security.ObneZo;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Abstractions;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Factories;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Jwt.Factories;
using Obrotro.DeliveryServices.Security.Tokens.Saml11.Factories;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Obrotro.DeliveryServices.Web.IconCache;
using Obrotro.DeliveryServices.Web.Helpers;
using Obrotro.DeliveryServicesClients.Authentication;
using Obrotro.DeliveryServicesClients.Utilities;
using Obrotro.Web.Proxy.Filters;
using Obrotro.Web.TokenGenerator;

namespace Obrotro.Web.DeliveryServicesProxy
{
    [Localizable(false)]
    public class MvcApplication : HttpApplication
    {
        private static readonly TraceSource AppTraceSource = new TraceSource("Obrotro.Web.Receiver.Application");
        private static readonly WebReceiverLogger Logger = new WebReceiverLogger(AppTraceSource);

        private const String ObneZoController = "ObneZo";
        private const string LoginAction = "Login";
        private const string TokenConsumerServiceDisplayName = "Receiver for Web Token Consumer";

        public static void RegisterRoutes(RouteCollection routes, bool isCloud)
        {
            RouteCollectionExtensions.IgnoreRoute(routes, "{resource}.axd/{*pathInfo}");
            // The empty URL is ignored so the site root is served by the default document, not
            // routed to the Home controller.
            RouteCollectionExtensions.IgnoreRoute(routes, "");
            RouteCollectionExtensions.IgnoreRoute(routes, "receiver.html");
            RouteCollectionExtensions.IgnoreRoute(routes, "receiver.appcache");
            RouteCollectionExtensions.IgnoreRoute(routes, "dev.appcache");
            RouteCollectionExtensions.IgnoreRoute(routes, "Default.htm");
            RouteCollectionExtensions.IgnoreRoute(routes, "login.aspx");
            RouteCollectionExtensions.IgnoreRoute(routes, "logout.aspx");
            RouteCollectionExtensions.IgnoreRoute(routes, "DomainPassthroughAuth/test.aspx");
            RouteCollectionExtensions.IgnoreRoute(routes, "SmartcardAuth/test.aspx");

            // This route is added before Default so that ObneZo/Login carries the token
            // service id in its data tokens. If no id is found, the login URL falls through to the
            // Default route without it.
            Route obneZoLoginRoute = CreateRouteForObneZoLoginUrl();
            if (obneZoLoginRoute != null)
            {
                routes.Add(obneZoLoginRoute);
            }

            RouteCollectionExtensions.MapRoute(routes, "CustomStyle", "custom/style.css",
                    new { controller = "Home", action = "CloudStyle" }
                );

            RouteCollectionExtensions.MapRoute(
                routes,
                "Default",                                            // Route name
                "{controller}/{action}/{id}",                         // URL with parameters
                new { controller = "Home", action = "Index", id = UrlParameter.Optional }  // Parameter defaults
            );

            //IF we are on Cloud then tell routing to ignore all known file types as we may have a shortcut
            //with a little dot in it that looks like a file and it needs to be defaulted to html
            if (isCloud)
            {
                // With RouteExistingFiles on, requests that match a physical file still go through
                // routing. This lets a shortcut whose name contains a dot be handled as a route
                // rather than as a static file.
                routes.RouteExistingFiles = true;

            }
        }

        private static Route CreateRouteForObneZoLoginUrl()
        {
            Route route = new Route("ObneZo/Login", new MvcRouteHandler());

            route.Defaults = new RouteValueDictionary(new { controller = ObneZoController, action = LoginAction });

            // Determine the Login Token Service identifier based on the display name "Receiver for Web Token Consumer"
            string tokenServiceId = TokenServiceHelper.GetTokenServiceId(TokenConsumerServiceDisplayName);

            // Return if Token Service Id could not be determined
            if (tokenServiceId == null)
            {
                // A null route tells RegisterRoutes to skip adding it.
                return null;
            }

            route.DataTokens = new RouteValueDictionary();
            route.DataTokens[ClaimsAuthRequiredAttribute.DefaultTokenServiceIdKey] = tokenServiceId;

            return route;
        }

        protected void Application_Start()
        {

            try
            {
                AppTraceSource.TraceInformation("WebReceiver Application_Start Begins");

                MvcHandler.DisableMvcResponseHeader = true;

                //Setup the IOC container and register all the things that need to be created by it
                SetupIOCContainer();

                // Support for TLS1.1 and TLS1.2. On Cloud we only support TLS1.1 & TLS1.2, on-prem we support TLS1.0 as well.
                ICloudCustomer cloudCustomer = ServiceLocation.GetInstanceOrDefault<ICloudCustomer>();
                bool isCloud = cloudCustomer != null;
                // Off cloud, the process-wide protocol setting is left at its framework default.
                // On cloud, outgoing connections are restricted to TLS 1.1 and 1.2.
                if (isCloud)
                {
                    AppTraceSource.TraceInformation("Configuring SSL to use: TLS 1.1, TLS 1.2");
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                }
                else
                {
                    AppTraceSource.TraceInformation("Configuring SSL to use: TLS 1.0, TLS 1.1, TLS 1.2");
                }


                Logger.LogApplicationStartInfo();

#pragma warning disable 1058
                // Web.config must be loaded before any Configuration.GetServerSettings or
                // GetClientSettings call that follows.
                Configuration.LoadWebConfig();
#pragma warning restore 1058
                string[] excludedUserAgents =
                    Configuration.GetServerSettings().CsrfProtection.ExcludedUserAgents;
                CsrfToken.ExcludedUserAgents = excludedUserAgents;
                // Plugin validation and the icon cache store their results in application state,
                // which views read later. A configuration error from ValidatePlugins aborts
                // start-up through the catch below.
                ValidatePlugins();
                InitializeIconCache();

                InitializeManifest();
                InitializeFileCache();

                StringCanonicalizer.Enabled = Configuration.GetServerSettings().ResourcesService.EnableMemoryOptimizations;

                // Trigger Discovery at web application start only if feature is enabled and stf cloud is disabled
                if (Configuration.GetServerSettings().DiscoveryService.RunDiscoveryAtAppStart &&
                    cloudCustomer == null)
                {
                    // Discovery is skipped on cloud even when the setting asks for it at start.
                    Discovery.StartDiscovery();
                }

                AreaRegistration.RegisterAllAreas();
                // Routes are registered after areas, so area routes take priority over the Default
                // route.
                RegisterRoutes(RouteTable.Routes, isCloud);

                // override existing filter providers
                EnableFilterOverrides();

                // Serialization components are added once per application start. Adding them again
                // would register duplicates in the shared serializer.
                ResourcesSerialization.AddComponent(new BaseResourcesXmlComponent());
                ResourcesSerialization.AddComponent(new BaseSubscriptionXmlComponent());
            }
            catch (Exception e)
            {
                AppTraceSource.TraceEvent(TraceEventType.Error, 0, "Application_Start FAILED: {0}", e);
                // The exception is rethrown after logging so that ASP.NET treats the start as
                // failed instead of serving requests from a half-built container.
                throw;
            }

            AppTraceSource.TraceInformation("WebReceiver Application_Start Ends");
        }

        /// <summary>
        /// This method Initializes the Manifest At the
        /// Start of the webReceiver.
        /// </summary>
        private void InitializeManifest()
        {
            ICloudCustomer cloudCustomer = ServiceLocation.GetInstanceOrDefault<ICloudCustomer>();

            String appPath = Server.MapPath("~");

            // On cloud, only a Manifest without a directory watcher is registered, and the method
            // returns early.
            if(cloudCustomer != null)
            {
                //Steps for always updated versions not supported in cloud deployment
                WindsorServiceLocatorInitializer.Locator.Container.Register(new[]
                {
                    Component.For<Manifest>()
                        .Named("manifestFile")
                        .UsingFactoryMethod(() => new Manifest(appPath, null,cloudCustomer))
                });
                
                return;
            }

            //Always updated versions of Client Files

            //This will register the ManifestWatcher
            WindsorServiceLocatorInitializer.Locator.Container.Register(new[]
                {
                    Component.For<ManifestWatcher>()
                        .Named("directoryWatcher")
                        .UsingFactoryMethod(() => new ManifestWatcher())
                });

            //This will register the Manifest
            WindsorServiceLocatorInitializer.Locator.Container.Register(new[]
                {
                    Component.For<Manifest>()
                        .Named("manifestFile")
                        .UsingFactoryMethod(() => new Manifest(appPath, ServiceLocation.GetInstance<ManifestWatcher>("directoryWatcher"),null))
                });
        }

        /// <summary>
        /// This method initializes the File Cache at the Start
        /// of the Web Receiver
        /// </summary>
        private void InitializeFileCache()
        {
            String appPath = Server.MapPath("~");

            //This will register the FileCache
            WindsorServiceLocatorInitializer.Locator.Container.Register(new[]
                {
                    Component.For<FileCache>()
                        .Named("fileCache")
                        .UsingFactoryMethod(() => new FileCache(appPath))
                });
        }

        private void EnableFilterOverrides()
        {
            // The current providers are copied before Clear. The excluding provider wraps them, so
            // no existing filter source is lost, and it becomes the only provider.
            var currentFilterProviders = FilterProviders.Providers.ToArray();
            FilterProviders.Providers.Clear();

            IFilterProvider excludingFilterProvider = new ExcludingFilterProvider(currentFilterProviders);

            FilterProviders.Providers.Add(excludingFilterProvider);
        }

        protected void Application_Error(object sender, EventArgs e)
        {
            Exception exception = Context.Error;

            HttpException httpException = exception as HttpException;
            // Only HttpException 404s are dropped; all other errors, including other HTTP codes,
            // are logged.
            if (httpException != null && httpException.GetHttpCode() == 404)
            {
                // Full logging for 404 errors spams the event log on some deployments, so do no logging here
                return;
            }

            Logger.LogUnhandledException(exception);
        }

        /// <summary>
        /// Registers the types we need to inject into our controllers
        /// </summary>
        protected static void SetupIOCContainer()
        {
            // Setup the Windsor Container
            WindsorServiceLocatorInitializer.Initialize();
            WindsorContainer container = WindsorServiceLocatorInitializer.Locator.Container;

            //Register the FeatureToggleState for later use
            container.Register(new[]
                {
                    Component.For<IFeatureToggleState>().Named("featureToggleState")
                        .UsingFactoryMethod(() => new FeatureToggleState())
                });

            // The two Hmac registrations below resolve ICryptographicSettings lazily inside their
            // factory methods. Because of that, this registration can sit anywhere before the
            // first resolve, but it must exist.
            container.Register(new[]
            {
                Component.For<ICryptographicSettings>().Named("cryptographicSettings")
                    .UsingFactoryMethod(() => new CryptographicSettingsConfigurationParser().CreateCryptographicSettings())
            });

            // Both Hmac components share the same service type and differ only by name
            // ("appShortcuts" and "rfWebGeneric"). Consumers must resolve them by name to get the
            // right key.
            container.Register(new[]
            {
                Component.For<Hmac>().Named("appShortcuts")
                    .UsingFactoryMethod(() => new HmacFactory(ServiceLocation.GetInstance<ICryptographicSettings>(), "appShortcuts").CreateHmac())
            });

            container.Register(new[]
            {
                Component.For<Hmac>().Named("rfWebGeneric")
                    .UsingFactoryMethod(() => new HmacFactory(ServiceLocation.GetInstance<ICryptographicSettings>(), "rfWebGeneric").CreateHmac())
            });

            container.Register(new[]
                {
                    Component.For<IKerberosAuthenticator>().Named("delegatedKerberosAuthenticator")
                    .UsingFactoryMethod(() => new DelegatedKerberosAuthenticator(new DelegatedKerberosAuthenticationClientSettingsParser().CreateDelegatedAuthenticationClientSettings()))
                });

            container.Register(new[]
            {
                Component.For<IClaimsPrincipalFactory>().Named("claimsPrincipalFactory")
                    .ImplementedBy<ClaimsPrincipalFactoryBase>()
            });

            container.Register(new[]
            {
                Component.For<ICertificateStore>().Named("dsCertificateStore")
                    .ImplementedBy<CertificateStoreBase>()
            });

            // The certificate manager and token manager settings are registered only off cloud.
            // The JWT cloud branch below registers its own token manager settings, so the two
            // registrations never both run.
            if(!ServiceLocation.GetInstanceOrDefault<IFeatureToggleState>("featureToggleState").IsEnabled("StoreFrontCloudDeployment"))
            {
                // Install all components that are not expected to be used in a cloud deployment (eg. where we access the DS file system directly)
            
                container.Register(new[]
                {
                    Component.For<ICertificateManager>().Named("certificateManager")
                        .UsingFactoryMethod(() => new CertificateManagerConfigurationParser(ServiceLocation.GetInstance<ICertificateStore>(), ServiceLocation.GetInstance<ICryptographicSettings>()).CreateCertificateManager())
                });

                container.Register(new[]
                {
                    Component.For<ITokenManagerSettings>().Named("tokenManagerSettings")
                        .UsingFactoryMethod(() => new TokenManagerSettingsConfigurationParser().CreateTokenManagerSettings())
                });
            }

            const string FeatureToggle = "Obrotro.StoreFront.AuthenticationToken.Jwt";
            // JWT tokens are used when this toggle is on; otherwise SAML 1.1 tokens are issued.
            // Both paths resolve ICertificateManager, which is registered above only off cloud.
            if (FeatureToggleState.IsFeatureToggleEnabled (FeatureToggle))
            {
                // Cloud scenario
                if (ServiceLocation.GetInstanceOrDefault<IFeatureToggleState>("featureToggleState").IsEnabled("StoreFrontCloudDeployment"))
                {
                    // In cloud deployment the token manager is built per web request, because the
                    // token service is only known at login time. Per-request lifetime also drops
                    // the manager reference after logout while the token itself stays in the
                    // session.
                    container.Register(new[]
                    {
                        // For cloud deployment we setup the TokenManager rather differently. This is because there is no really way to know a-priori what token service/resource we are going to be authenticated against.
                        // So we will register the factory to setup and create the TokenManager upon a login request.
                        //
                        // Note: .LifeStyle.PerWebRequest is used to ensure we remove the reference to the token manager upon logout. This allows the JWT token to get stored
                        // in the session and be available for future request.
                        Component.For<ITokenManager>().Named("tokenManager").UsingFactoryMethod(() => 
                            new JwtTokenCloudManagerFactory(
                                ServiceLocation.GetInstance<IClaimsPrincipalFactory>(),
                                ServiceLocation.GetInstance<ICertificateManager>(),
                                ServiceLocation.GetInstance<ICloudCustomer>(),
                                "-i",
                                TokenConsumerServiceDisplayName).CreateTokenManager()).LifeStyle.PerWebRequest
                    });

                    container.Register(new[]
                    {
                        Component.For<ITokenManagerSettings>().Named("tokenManagerSettings")
                            .UsingFactoryMethod(
                                () =>
                                    new TokenManagerSettingsBase(
                                        new List<ITokenServiceSettings>
                                        {
                                            new TokenServiceSettingsBase
                                            {
                                                // The token service id is read from the cloud
                                                // customer when the settings are first resolved, not
                                                // at registration time. A missing cloud customer
                                                // therefore only fails on first use.
                                                Id = ServiceLocation.GetInstance<ICloudCustomer>().TokenServiceId,
                                                DisplayName = TokenConsumerServiceDisplayName
                                            }
                                        }))
                    });
                }
                else
                {
                    container.Register(new[]
                    {
                        Component.For<ITokenManager>().Named("tokenManager")
                            .UsingFactoryMethod(() => new JwtTokenManagerFactory(
                                ServiceLocation.GetInstance<ITokenManagerSettings>(),
                                ServiceLocation.GetInstance<IClaimsPrincipalFactory>(),
                                ServiceLocation.GetInstance<ICertificateManager>()).CreateTokenManager())
                    });
                }
            }
            else
            {
                // The SAML path resolves ITokenManagerSettings, which is only registered in the
                // non-cloud block above.
                container.Register(new[]
                 {
                    Component.For<ITokenManager>().Named("tokenManager")
                         .UsingFactoryMethod(() => new Saml11TokenManagerFactory(
                             ServiceLocation.GetInstance<ITokenManagerSettings>(),
                             ServiceLocation.GetInstance<IClaimsPrincipalFactory>(),
                             ServiceLocation.GetInstance<ICertificateManager>()).CreateTokenManager())
                 });
            }
            container.Register(new[]
            {
                Component.For<RoutingSettings>().Named("routingConfiguration")
                    .UsingFactoryMethod(() => new RoutingSettings()),
            });

            // Run dependency injection modules
            try
            {
                // Startup modules run after every component above has been registered, so they can
                // resolve or override them. A module failure is logged as a configuration load
                // failure and still aborts application start.
                StartupModulesHelper.RunStartupModules();
                StartupModulesHelper.Initialize();
            }
            catch (StartupModuleException exception)
            {
                Logger.LogConfigurationLoadFailure(exception);

                throw;
            }
        }

        /// <summary>
        /// Called automatically by ASP.NET at the end of processing each request, this method forces
        /// cookies to be set to Secure if they are in an SSL request or if we are in "forced https" mode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        protected void Application_EndRequest(object sender, EventArgs eventArgs)
        {
            //If this is a SSL request or there is an explicit http header to tell us that
            //this is in an SSL request set the cookies to Secure so they dont appear in HTTP messages
            string isUsingHttps = IsUsingHttpsAttribute.GetIsUsingHttpsFromRequest (new HttpRequestWrapper (Request));
            // Cookies are marked Secure when the connection itself is encrypted, or when the
            // helper reports anything other than "No", which covers a front end that ends TLS
            // before the request reaches this server. Only cookies already in the response at the
            // end of the request are touched.
            if (Request.IsSecureConnection || isUsingHttps != "No")
            {
                foreach (String cookieKey in Response.Cookies.AllKeys)
                {
                    Response.Cookies[cookieKey].Secure = true;
                }
            }
        }

        /// <summary>
        /// Called when each user session is created/asp.net session ends, in our case we use this only to 
        /// destroy authentication tokens from remote token services (for time limited tokens we don't need to do anything)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        protected void Session_End(Object sender, EventArgs eventArgs)
        {
            AppTraceSource.TraceEvent(TraceEventType.Verbose, 0, "End Session {0}", Session.SessionID);
            AuthManager authManager = AuthManager.GetAuthManager(new HttpSessionStateWrapper(Session));
            //IF this is a session from a browser we will have a not native token
            //IF this is a native client we destroy the token when they hit the client cleanup page and have
            //set the HideNativeLogoutWarningPrompt flag
            if ((authManager != null) &&(authManager.IsUsingNativeToken == false) && (authManager.PrimaryToken != null))
            {
                // Session_End has no request to fail, so errors from the token issuing service are
                // swallowed. Letting them escape would only surface as unhandled errors outside
                // any request.
                try
                {
                    AppTraceSource.TraceEvent(TraceEventType.Verbose, 0, "End Session destroying token");

                    //Destroy the token via the Token Issuing Service
                    TokenIssuingClient.DestroyToken(authManager.TokenIssuingServiceUrl, authManager.PrimaryToken);
                }
                catch (Exception)
                {
                    // Swallow all exceptions from token destruction as we cant really do anything with them
                }
            }
        }

        /// <summary>
        /// Ensures that plugin paths are valid, or nulls them out if they are not
        /// </summary>
        private void ValidatePlugins()
        {
            String clientConfigText = Configuration.GetClientSettings().Xml;

            XmlDocument document = new XmlDocument();
            document.LoadXml(clientConfigText);

            // The "//" queries search the whole document, so pluginAssistant is found even when it
            // sits outside clientSettings.
            XmlNode clientSettings = document.SelectSingleNode("//clientSettings");
            if (clientSettings == null)
            {
                throw new System.Configuration.ConfigurationErrorsException("Missing clientSettings");
            }

            XmlNode pluginAssistantNode = clientSettings.SelectSingleNode("//pluginAssistant");
            if (pluginAssistantNode == null)
            {
                throw new System.Configuration.ConfigurationErrorsException("Missing pluginAssistant");
            }
           
            string win32Version;
            // A missing win32 or macOS node throws a NullReferenceException here, because
            // ValidatePlugin dereferences the node and its "path" attribute without checking them.
            String win32PluginPath = ValidatePlugin(pluginAssistantNode, "win32", out win32Version);

            string macOSVersion;
            String macOSPluginPath = ValidatePlugin(pluginAssistantNode, "macOS", out macOSVersion);

            // Set the URLs on the application scope
            HttpContextBaseUtilities.Current.Application["Win32Path"] = win32PluginPath ?? "";
            HttpContextBaseUtilities.Current.Application["Win32Version"] = win32Version ?? "";
            HttpContextBaseUtilities.Current.Application["MacOSPath"] = macOSPluginPath ?? "";
            HttpContextBaseUtilities.Current.Application["MacOSVersion"] = macOSVersion ?? "";

            // Validate HTML5 plugin

            XmlNode html5Node = pluginAssistantNode.SelectSingleNode("html5");

            if (html5Node == null)
            {
                throw new System.Configuration.ConfigurationErrorsException("Missing html5ClientNode");
            }

            // An html5 node without an "enabled" attribute throws here. When the launch URL is
            // absent or html5 is Off, Html5Path is never set.
            if ((html5Node.Attributes != null) && (html5Node.Attributes["enabled"].Value != "Off") &&
                (html5Node.Attributes["launchURL"] != null))
            {
                String launchURL = html5Node.Attributes["launchURL"].Value;
                String html5Path;
                if (ValidatePluginPath(launchURL, out html5Path) == false)
                {
                    Logger.LogMissingHTML5LaunchURL(launchURL);
                    launchURL = null;
                }
                HttpContextBaseUtilities.Current.Application["Html5Path"] = launchURL ?? "";
            }
        }

        private string ValidatePlugin(XmlNode pluginAssistantNode, string nodeName, out string version)
        {
            XmlNode pluginNode = pluginAssistantNode.SelectSingleNode(nodeName);
            String urlPath = pluginNode.Attributes["path"].Value;

            version = null;
            String physicalPath;
            if (ValidatePluginPath(urlPath, out physicalPath))
            {
                // A valid path can still give a null physical path, for http/https URLs or an
                // empty path. In that case no version detection is attempted.
                if (physicalPath != null)
                {
                    version = ClientVersionDetector.GetVersion(physicalPath);

                    if (version == null)
                    {
                        Logger.LogVersionDetectionFailure(physicalPath);
                    }
                }
            }
            else
            {
                Logger.LogMissingPlugin(urlPath, nodeName);
                urlPath = null;
            }

            return urlPath;
        }

        /// <summary>
        /// Determines if a given virtual or absolute (http/https) path is valid
        /// </summary>
        /// <param name="path"></param>
        /// <param name="physicalPath"></param>
        /// <returns></returns>
        private bool ValidatePluginPath(string path, out string physicalPath)
        {
            bool valid = true;
            physicalPath = null;

            if (!String.IsNullOrEmpty(path) && !path.StartsWith("http://") && !path.StartsWith("https://"))
            {
                // Make the path absolute before doing a file check
                if (!path.StartsWith("/"))
                {
                    path = "~/" + path;
                }

                // Get the physical path to the file
                physicalPath = Server.MapPath(path);

                // Make sure the file that the (absolute) path points to actually exists
                if (!File.Exists(physicalPath))
                {
                    valid = false;
                }

            }

            return valid;
        }

        private void InitializeIconCache()
        {
            try
            {
                IIconCache iconCache = new FileSystemIconCache();

                // The cache is published before Initialize, so if initialization fails the logged
                // error leaves an uninitialized cache in application state rather than none.
                HttpContextBaseUtilities.Current.Application["CTXS_ICON_CACHE"] = iconCache;

                bool enabled = Configuration.GetServerSettings().ResourcesService.PersistentIconCacheEnabled;
                // A null folder is passed when persistence is disabled, so icons are cached only
                // in memory.
                string persistenceFolder = (enabled) ? Server.MapPath("~") : null;

                iconCache.Initialize(persistenceFolder);
            }
            catch (Exception e)
            {
                // Icon cache failures are logged but do not stop application start.
                Logger.LogConfigurationLoadFailure(e);
            }
        }
    }
}
