/*
 * Base for installers that create a WebReceiver application instance. Add first stores the virtual
 * path, application pool, site id and default documents in private fields. It then checks the
 * path, looks up the ReceiverForWeb feature class, and creates an instance from three
 * dictionaries. Those dictionaries come from the virtual CreateProperties, CreateReadOnly and
 * CreateParameters methods. These methods take no arguments and read the stored fields instead.
 * They can only be called meaningfully after Add has set those fields, and a subclass can override
 * them to add its own entries.
 */
namespace Obrotro.StoreFront.WebReceiver
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using Obrotro.DeliveryServices.Framework;
    using Obrotro.DeliveryServices.Framework.Feature;
    using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Web.Deployment;
    using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
    using Obrotro.DeliveryServices.Web.IISInterfaces;
    using Obrotro.StoreFront.Model;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.ConfigurationManager.Deployment;
    using Obrotro.StoreFront.ConfigurationManager.Interfaces;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    public abstract class InstallWebReceiverBase : InstallBase
    {
        /// <summary>
        /// This parameters key differs from the "ApplicationPool" key used in the properties
        /// dictionary. Both carry the same pool name.
        /// </summary>
        private const string apppoolKey = "AppPool";

        /// <summary>
        /// component which interacts with IIS
        /// </summary>
        protected IIISUtilities IISUtilities { get; set; }

        // Fields to allow executing the second lot of code (start services) but to still hold the parameters passed initially
        // by Add.
        private string IISVirtualPath;
        /// <summary>
        /// These fields keep the values from the latest Add call so that the Create* methods, and
        /// later steps, can read them without being passed them.
        /// </summary>
        private string IISDefaultDocuments;
        private string IISApplicationPool;
        private long IISSiteId;

        protected InstallWebReceiverBase(IFrameworkManagement management, ICertificateManagement certificateManagement, ISecurityGroupManagement securityGroupManagement, IIISUtilities IisUtilities)
            : base(management, certificateManagement, securityGroupManagement)
        {
            // The base constructor has already run when this check happens, so a null IIS
            // component fails construction after the base has been initialised.
            if (IisUtilities == null)
            {
                throw new ArgumentNullException("IisUtilities");
            }

            IISUtilities = IisUtilities;
        }

        /// <summary>
        /// Create a new WebReceiver for the supplied parameters, so that it has empty, but default, configuration
        /// </summary>
        protected virtual IWebApplicationInstance Add (
            string virtualPath,
            string applicationPool,
            long siteId,
            string defaultDocuments = "Default.htm")
        {
            Trace.WriteLine(string.Format("InstallWebReceiverBase::Add: Using VirtualPath '{0}'", virtualPath));

            // The fields are assigned before anything else. CreateProperties and CreateParameters
            // read them during CreateInstance below. Because this happens before validation, a
            // rejected virtual path still leaves its values in these fields.
            IISVirtualPath = virtualPath;
            IISDefaultDocuments = defaultDocuments;
            IISApplicationPool = applicationPool;
            IISSiteId = siteId;

            try
            {
                // A badly formed path is reported as ArgumentOutOfRangeException carrying the
                // rejected value. The catch block below traces it and rethrows it.
                if (!virtualPath.IsWellFormedVirtualPath())
                {
                    throw new ArgumentOutOfRangeException("virtualPath", virtualPath, string.Empty);
                }

                // GetClass returning null means the ReceiverForWeb class is not installed, and Add
                // fails before any instance is created.
                FeatureClass webApplicationType = FrameworkManagement.FrameworkController.GetClass(FeatureConstants.ReceiverForWebFeatureType);
                if (webApplicationType == null)
                {
                    throw new FeatureClassNotFoundException(WebApplicationConstants.WebApplicationClassID);
                }

                // Configure the ReceiverForWeb package.
                IFeatureInstance newInstance = CreateInstance(webApplicationType, null, CreateProperties(), CreateReadOnly(), CreateParameters(), Guid.Empty);
                if (newInstance == null)
                {
                    Trace.WriteLine("WebReceiverInstance could not be created.");
                    throw new Exception("WebReceiverInstance could not be created.");
                }

                Trace.WriteLine(string.Format("InstallWebReceiverBase::Add: Added the WebReceiver: Virtual Path: {0}, Id: {1}", virtualPath, newInstance.Id));

                // The created instance is cast to IWebApplicationInstance, so an instance of any
                // other type fails here with InvalidCastException.
                return (IWebApplicationInstance) newInstance;

            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("InstallWebReceiverBase::Add: Failed to add the WebReceiver: Virtual Path: {0}. {1}", virtualPath, e));
                // The bare throw rethrows the original exception with its stack trace once the
                // failure has been traced.
                throw;
            }
        }

        protected virtual Dictionary<string, string> CreateParameters () {
            // The site id is formatted with the invariant culture, so 1 is always written as "1"
            // whatever the machine's locale.
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "SiteID", IISSiteId.ToString(CultureInfo.InvariantCulture) },
                { "VirtualPath", IISVirtualPath },
                { apppoolKey, IISApplicationPool },
            };

            return parameters;
        }

        /// <summary>
        /// The base supplies no read-only data. A subclass override can supply its own entries.
        /// </summary>
        protected virtual Dictionary<string, string> CreateReadOnly() {
            return new Dictionary<string, string>();
        }

        protected virtual Dictionary<string, string> CreateProperties()
        {
            // Name joins the site id and the virtual path with no separator. For example, site 1
            // with path /Obrotro/StoreWeb gives "1/Obrotro/StoreWeb". A null DefaultDocuments is
            // stored as an empty string.
            var properties = new Dictionary<string, string>
            {
                { "SiteID", IISSiteId.ToString(CultureInfo.InvariantCulture) },
                { "VirtualPath", IISVirtualPath },
                { "ApplicationPool", IISApplicationPool },
                { "DefaultDocuments", IISDefaultDocuments ?? string.Empty },
                { "Name", string.Format("{0}{1}", IISSiteId.ToString(CultureInfo.InvariantCulture), IISVirtualPath) },
            };

            return properties;
        }
    }
}
