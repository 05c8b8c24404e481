/*
 * Starts the web application in a fixed order: it registers a shared DLL path, builds the
 * Windsor-backed service locator, runs startup modules, limits outgoing TLS for cloud customers,
 * maps routes and then initializes the modules. Module and route failures are logged through
 * WebApplicationLogger, traced and rethrown, so start-up fails instead of continuing. Session
 * handlers write the session id into the configured session cookie and trace session ends.
 */
using System;
using System.ComponentModel;
using System.Net;

using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Web.Route;
using Obrotro.DeliveryServices.WindsorServiceLocator;

namespace Obrotro.DeliveryServices.WebApplication
{
    [Localizable(false)]
    public class MvcApplication : System.Web.HttpApplication
    {
        /// <summary>
        /// Tracer below is built from this name, and static initializers run in textual order, so
        /// this field must stay declared first or GetTracer would receive null.
        /// </summary>
        public static readonly string WebApplicationTracerName = TracerManager.OBROTRO_PREFIX + "WebApplication";
        internal static readonly Tracer Tracer = TracerManager.GetTracer(MvcApplication.WebApplicationTracerName);

        protected void Application_Start()
        {
            try
            {
                MvcApplication.Tracer.WriteInformation("Application_Start Starts");

                MvcApplication.Tracer.WriteInformation("Register Common DLL Path...");
                CommonDllHelper.RegisterCommonDLLPath();

                MvcApplication.Tracer.WriteInformation("Set up container...");
                // The locator must exist before the startup modules run, since the modules and the
                // service lookups below go through its container.
                WindsorServiceLocatorInitializer.Initialize();
                global::System.Web.Mvc.MvcHandler.DisableMvcResponseHeader = true;

                try
                {
                    StartupModulesHelper.RunStartupModules();
                }
                catch (StartupModuleException ex)
                {
                    WebApplicationLogger.StartupInitializationError(ex);
                    throw;
                }

                // A resolvable ICloudCustomer marks a cloud deployment; only then is the
                // process-wide SecurityProtocol restricted to TLS 1.1 and 1.2, otherwise it is
                // left unchanged.
                var customer = ServiceLocation.GetInstanceOrDefault<Obrotro.StoreFrontConfiguration.Interfaces.ICloudCustomer>();
                if(customer != null) {
                    Tracer.WriteInformation("Configuring SSL to use: TLS 1.1, TLS 1.2");
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                }else {
                    Tracer.WriteInformation("Configuring SSL to use: TLS 1.0, TLS 1.1, TLS 1.2");
                }

                MvcApplication.Tracer.WriteInformation("Container set up");

                // Log the application having been started.
                WebApplicationLogger.ApplicationStarted();

                // Map all routes
                try
                {
                    RouteHelper.MapAllRoutes();
                }
                catch (Exception ex)
                {
                    WebApplicationLogger.FailedToParseRoutes(ex);
                    throw;
                }

                // Module initialization runs only after routes have been mapped successfully.
                try
                {
                    StartupModulesHelper.Initialize();
                }
                catch (StartupModuleException ex)
                {
                    WebApplicationLogger.StartupInitializationError(ex);
                    throw;
                }

                MvcApplication.Tracer.WriteInformation("Application_Start complete");
            }
            catch (Exception ex)
            {
                // Every failure, including those already logged above, is also traced here and
                // rethrown so the start does not complete.
                MvcApplication.Tracer.WriteError("Application_Start encountered an exception: {0}", ex);
                throw;
            }
        }

        protected void Application_End()
        {
            // Log the application having been stopped.
            WebApplicationLogger.ApplicationStopping();
        }

        protected void Session_OnStart()
        {
            string sessionId = this.Session.SessionID;

            var sessionStateSettings = ServiceLocation.GetInstance<Obrotro.DeliveryServices.Mvc.Utilities.SessionStateSettings>();
            // The cookie named in SessionStateSettings is looked up on the response; if it is
            // absent, the session continues with no cookie update and only an error trace.
            var cookie = this.Response.Cookies[sessionStateSettings.SessionCookieName];
            if (cookie == null)
            {
                MvcApplication.Tracer.WriteError("Session cookie named: {0} not found!", sessionStateSettings.SessionCookieName);
                return;
            }

            cookie.Value = sessionId;
            // Scoping the path to the application root keeps the cookie from being sent to other
            // applications on the same host.
            cookie.Path = this.Request.ApplicationPath;

            // If request is using SSL then enable Secure flag for session state cookie.
            if (this.Request.IsSecureConnection)
            {
                cookie.Secure = true;
            }
        }

        protected void Session_OnEnd()
        {
            string sessionId = this.Session.SessionID;
            MvcApplication.Tracer.WriteVerbose("Ended Session: {0}", sessionId);
        }
    }
}
