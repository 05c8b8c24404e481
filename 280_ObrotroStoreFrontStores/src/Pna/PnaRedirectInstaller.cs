/*
 * Creates and removes the IIS web application that serves the PNA redirect at a fixed virtual path
 * on one site. AddPnaRedirectService does nothing on a site that already has one. Otherwise it
 * reads the scheme of the default host URL, ensures the shared app pool exists, and adds the web
 * application through the base class. It then attaches the PNA redirect feature and returns the
 * service read back from configuration. CreateProperties adds an HTTPS flag and a friendly name to
 * the base properties, using the state set during the add. RemovePnaRedirectService deletes the
 * service's root web application instance through the framework controller.
 */
namespace Obrotro.StoreFront.Stores.Pna
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using Obrotro.DeliveryServices.Framework;
    using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
    using Obrotro.DeliveryServices.Web.IISInterfaces;
    using Obrotro.StoreFront.Authentication;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.ConfigurationManager.Deployment;
    using Obrotro.StoreFront.ConfigurationManager.Factory;
    using Obrotro.StoreFront.ConfigurationManager.Interfaces;
    using Obrotro.StoreFront.Model;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFront.Roaming;
    using Obrotro.StoreFrontConfiguration.Interfaces;
    using Obrotro.StoreFrontConfiguration.Model;

    /// <summary>
    /// Handles the installation of the PnAgent service, which responds to a PnAgent request with a redirection response
    /// e.g. http://mydomain/Obrotro/PnaRedirect/PNAgent/config.xml -> http://mydomain/Obrotro/Store/PNAgent/config.xml
    /// </summary>
    public class PnaRedirectInstaller : InstallWebApplicationBase
    {
        /// <summary>
        /// The app pool is shared by name. CreateApplicationPool is called with this name on every
        /// add.
        /// </summary>
        private const string resourcesAppPoolName = "Obrotro Delivery Services Resources";
        private const string redirectVirtualPath = "/Obrotro/PNAgent"; // pnaagent lower case breaks casing so we have to define it here

        private const string eventSource = "Obrotro Legacy Support";
        private const string pnaFriendlyName = "PnaRedirect";

        /// <summary>
        /// AddPnaRedirectService sets this and CreateProperties reads it. On a new instance it
        /// stays false until an add has run.
        /// </summary>
        private bool isHttps;

        #region Constructors

        /// <summary>
        /// Certificate and security group management are passed to the base as null; only the
        /// framework and IIS helpers are supplied.
        /// </summary>
        public PnaRedirectInstaller(IFrameworkManagement management, IIISUtilities iisUtilities)
            : base (management, null, null, iisUtilities)
        { }

        #endregion

        public PnaRedirectService AddPnaRedirectService(long siteId)
        {
            try
            {
                // Returns null rather than throwing when the site already has the service, so
                // callers can run this repeatedly.
                if (FrameworkManagement.GetRootConfigBasedFeatures(new PnaRedirectServiceFactory(siteId)).Any())
                {
                    Trace.WriteLine(string.Format("PnaRedirectInstaller::AddPnaRedirectService: The Pna Redirect Service already exists. Virtual Path: {0}, SiteId: {1}", redirectVirtualPath, siteId));
                    return null;
                }

                // create the PnaRedirect service
                Trace.WriteLine(String.Format("PnaRedirectInstaller::AddPnaRedirectService: Creating Pna Redirect Service. Virtual Path: {0}, SiteId: {1}", redirectVirtualPath, siteId));

                // Determine if we should run this on HTTPS.  
                Uri defaultUrl = FrameworkManagement.GetDefaultHostBaseUrl();
                // Uri.Scheme is lower case, so an https default URL gives true and any other
                // scheme, such as http, gives false. CreateProperties stores this as UseHttps.
                this.isHttps = defaultUrl.Scheme.Equals("https");
                this.IISUtilities.CreateApplicationPool(resourcesAppPoolName);

                // The application goes under the given site, at the fixed redirect path, in the
                // resources app pool created just above.
                var installedWebApplicationInstance =
                        base.Add(
                            redirectVirtualPath,
                            null,
                            resourcesAppPoolName,
                            siteId,
                            eventSource);
   
                InstallWebFeatureBase installFeature
                    = new InstallWebFeatureBase(FrameworkManagement, CertificateManagement, SecurityGroupManagement);

                // Attaches the PNA protocol redirect feature to the web application that was just
                // created.
                installFeature.Add(
                    FeatureConstants.PnaProtocolRedirectFeatureType,
                    installedWebApplicationInstance);

                // return the instance that was just created
                Trace.WriteLine(string.Format("PnaRedirectInstaller::AddPnaRedirectService: Created Pna Redirect Service. Virtual Path: {0}, SiteId: {1}", redirectVirtualPath, siteId));
                // The service is read back from configuration rather than built here. First throws
                // if the new service cannot be found, and the catch traces and rethrows that.
                return FrameworkManagement.GetRootConfigBasedFeatures(new PnaRedirectServiceFactory(siteId)).Cast<PnaRedirectService>().First();
            }
            catch (Exception exception)
            {
                Trace.WriteLine(string.Format("PnaRedirectInstaller::AddPnaRedirectService: Failed to add Pna Redirect WebApplication. {0}", exception));
                // A bare throw rethrows the original exception with its stack after the trace.
                throw;
            }
        }

        public void RemovePnaRedirectService(PnaRedirectService pnaService)
        {
            if (pnaService == null)
            {
                // This is thrown before the try, so a null argument is not traced as a failed
                // removal.
                throw new ArgumentNullException("pnaService");
            }

            Trace.WriteLine(string.Format("PnaRedirectInstaller::RemovePnaRedirectService: Removing Pna Service. Virtual Path: {0}, SiteId: {1}", redirectVirtualPath, pnaService.SiteId));
            try
            {
                IWebApplicationInstance pnaWebApplication = GetRootWebApplicationInstance(pnaService);

                // If no root web application is found, nothing is deleted and the method returns
                // normally.
                if (pnaWebApplication != null)
                {
                    FrameworkManagement.FrameworkController.DeleteInstance(pnaWebApplication.Id, true);
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine(string.Format("PnaRedirectInstaller::RemovePnaRedirectService: Failed to remove PnaRedirect WebApplication. {0}", exception));
                throw;
            }
        }

        protected override Dictionary<string, string> CreateProperties()
        {
            // Dictionary.Add throws if the base has already added either key, so these two names
            // must differ from the base keys.
            Dictionary<string, string> dic = base.CreateProperties();

            // bool.ToString gives "True" or "False". For example, an https default URL stores
            // UseHttps = "True".
            dic.Add("UseHttps", this.isHttps.ToString());
            dic.Add("Friendly Name", pnaFriendlyName);

            return dic;
        }
    }
}
