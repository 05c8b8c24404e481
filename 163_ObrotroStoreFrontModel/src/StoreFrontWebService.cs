using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;
using Obrotro.StoreFrontConfiguration;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFrontConfiguration.Manager;
using Obrotro.StoreFrontConfiguration.Model;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFront.Model.TokenManagement;
using Obrotro.StoreFront.Model.WebServices;

namespace Obrotro.StoreFront.Model
{
    /// <summary>
    /// Web service feature backed by a web.config. Certificates, HMACs, token managers, routing and
    /// the credential wallet are read and written through ManagerMap. The hostingEnvironment
    /// setting and the modules setting are handled separately with raw section XML.
    /// </summary>
    public class StoreFrontWebService : ConfigBasedFeature, IStoreFrontWebService
    {
        #region Static fields
        /// <summary>
        /// Each key names a config object that the ConfigObjectManager reads into, or writes from,
        /// the property selected by its lambda.
        /// </summary>
        private static readonly ConfigObjectManagerMap ManagerMap = new ConfigObjectManagerMap(null, null, null)
        {
            { "certificateManager", new PropertyConfigObjectManagerMapItem<StoreFrontWebService, Obrotro.StoreFront.Model.Common.Certificates>(x => x.Certificates) },
            { "cryptography", new PropertyConfigObjectManagerMapItem<StoreFrontWebService, Obrotro.StoreFront.Model.Common.Hmacs>(x => x.Hmacs) },
            { "tokenManager", new PropertyConfigObjectManagerMapItem<StoreFrontWebService, TokenManagers>(x => x.TokenManagers) },
            { "routing", new PropertyConfigObjectManagerMapItem<StoreFrontWebService, Routing>(x => x.Routing) },
            { "credentialWallet", new PropertyConfigObjectManagerMapItem<StoreFrontWebService, CredentialWallet>(x => x.CredentialWallet) }
        };
        /// <summary>
        /// The IIS manager is created only on first use and then shared by every instance.
        /// </summary>
        private static readonly Lazy35<DeliveryServices.Web.IISInterfaces.IIISManager> IisManager = new Lazy35<DeliveryServices.Web.IISInterfaces.IIISManager>(DeliveryServices.Web.IISInterfaces.Factory.IisManagerFactory.Create);
        private const string webHostingEnvironmentPath = "system.web/hostingEnvironment";
        private const string shadowCopyAttr = "shadowCopyBinAssemblies";
        private const string managedModulesAttrName = "runAllManagedModulesForAllRequests";
        #endregion
        private DeliveryServices.Web.IISInterfaces.IWebApplication _WebApplication;

        public HostingEnvironment HostingEnvironment { get; set; }
        public bool RunAllManagedModulesForAllRequests { get; set; }

        /// <summary>
        /// Initialise an instance of the StoreFront web service class.
        /// 
        /// This initialization method will create a StoreFront web service model and populate it from the respective config file.
        /// </summary>
        /// <param name="siteId">Store's IIS site Id.</param>
        /// <param name="virtualPath">Store's IIS site.</param>
        /// <param name="friendlyName">Store's friendly name.</param>
        /// <param name="tenantId">The tenant Id.</param>
        /// <param name="featureInstanceId">The feature instance Id.</param>
        /// <param name="featureData">Map of feature settings.</param>
        /// <param name="configuration">StoreFront Web.config being initialized.</param>
        /// <param name="populate">A boolean value which inicates if the given class's object members must be initialized or not.</param>
        public StoreFrontWebService(long siteId, string virtualPath, string friendlyName, Configuration configuration, Guid tenantId, Guid featureInstanceId, Dictionary<string, string> featureData, bool populate = true)
            : base(configuration, tenantId, featureInstanceId, populate)
        {
            // Must run before PopulateObjects. It sets up empty child objects, which the object
            // manager then fills from the configuration.
            Initialize(siteId, virtualPath, friendlyName);

            // Populate Non-IConfigObject based properties
            if (populate)
            {
                // Populate property objects - this pass ensures we don't over-write any populated Config data
                var objectManager = new ConfigObjectManager ( ManagerMap );
                objectManager.PopulateObjects ( configuration, this );

                // Populate any other get pass only feature fields
                FeatureData = featureData;

                // Populate <system.web> to get the shadow copy setting
                PopulateSystemWeb();

                // Populate <system.webServer>
                // but retains only the WCF setting "runAllManagedModulesForAllRequest" as a member property
                PopulateSystemWebServer();
            }
        }

		/// <summary>
		///  Method to reload the store service contents from the file system
        /// </summary>
        public override void Reload ()
        {
            // Resets the identity fields and rebuilds empty child objects before the base class
            // reloads them, then reads both raw sections again.
            Initialize(SiteId, VirtualPath, FriendlyName);
            base.Reload();
            PopulateSystemWeb();
            PopulateSystemWebServer();
        }

        /// <summary>
        /// Initialise an instance of the StoreFront web service class for Cloning.
        /// </summary>
        /// <param name="siteId">Store's IIS site Id.</param>
        /// <param name="virtualPath">Store's IIS site.</param>
        /// <param name="friendlyName">Store's friendly name.</param>
        /// <param name="tenantId">The tenant Id.</param>
        protected StoreFrontWebService(long siteId, string virtualPath, string friendlyName, Guid tenantId)
            : base(tenantId)
        {
            // Leaves the child objects empty; Clone copies them in afterwards.
            Initialize(siteId, virtualPath, friendlyName);     
        }

        /// <summary>
        /// Initializes a relevant class member objects. 
        /// </summary>
        /// <param name="siteId">Id of the site on which store should be initiated.</param>
        /// <param name="virtualPath">Virtual path of the StoreFront.</param>
        /// <param name="friendlyName">Friendly Name of the StoreFront.</param>
        private void Initialize(long siteId, string virtualPath, string friendlyName)
        {
            // A null virtualPath would later break Name, ServiceRef and the IIS lookup, so it is
            // rejected here along with a null friendlyName.
            if (virtualPath == null) throw new ArgumentNullException("virtualPath");
            if (friendlyName == null) throw new ArgumentNullException("friendlyName");

            SiteId = siteId;
            VirtualPath = virtualPath;
            FriendlyName = friendlyName;
            // Replaces every child object, so anything previously loaded is discarded each time
            // this runs.
            Hmacs = new Obrotro.StoreFront.Model.Common.Hmacs();
            Certificates = new Obrotro.StoreFront.Model.Common.Certificates();
            TokenManagers = new TokenManagers();
            Routing = new Routing();
            CredentialWallet = new CredentialWallet();
            HostingEnvironment = new HostingEnvironment();
        }

        #region Properties

        /// <summary>
        /// The ID of the lain StoreFront IIS Site
        /// </summary>
        public long SiteId { get; private set; }

        /// <summary>
        /// The IIS virtual path for the StoreFront site.
        /// </summary>
        public string VirtualPath { get; private set; }

        /// <summary>
        /// The StoreFront friendly name.
        /// </summary>
        public string FriendlyName { get; set; }

        /// <summary>
        /// Map of specific feature settings. 
        /// </summary>
        public Dictionary<string, string> FeatureData { get; set; }

        /// <summary>
        /// The name of the store as listed in IIS, eg Store for /storewebservices/Store
        /// </summary>
        public string Name
        {
            get
            {
                // Example: for "/storewebservices/Store" this returns "Store". A trailing slash
                // gives an empty string.
                if (string.IsNullOrEmpty(VirtualPath)) return null;

                // get the last element split by '/'
                return VirtualPath.Split(new[]{'/'}).Last();
            }
        }

        public Obrotro.StoreFront.Model.Common.Hmacs Hmacs { get; set; }
        public Obrotro.StoreFront.Model.Common.Certificates Certificates { get; set; }
        public TokenManagers TokenManagers { get; set; }
        public Routing Routing { get; set; }
        public CredentialWallet CredentialWallet { get; set; }

        /// <summary>
        /// The IIS WebApplication object
        /// </summary>
        public DeliveryServices.Web.IISInterfaces.IWebApplication WebApplication
        {
            get
            {
                // The lookup runs once and the result is cached. A null result is not cached, so a
                // failed lookup is retried on the next access.
                if (_WebApplication != null) return _WebApplication;

                _WebApplication = IisManager.Value.FindApplication(SiteId, VirtualPath);
                return _WebApplication;
            }
        }

        public string ServiceRef
        {
            get
            {
                // Example: site 1 with path "/Obrotro/Store" gives "1__Obrotro_Store".
                return string.Format("{0}_{1}", SiteId, VirtualPath.Replace('/', '_'));
            }
        }

        public string PhysicalPath
        {
            get
            {
                // Returns null when the instance has no Configuration. Otherwise it returns the
                // folder that contains the config file.
                if (Configuration == null)
                    return null;

                return Path.GetDirectoryName( Configuration.FilePath );
            }
        }

        #endregion

        #region Cloneable Variants

        /// <summary>
        /// Clones the contents of this instance.
        /// </summary>
        /// <returns>A duplicate of this instance</returns>
        public override Obrotro.StoreFrontConfiguration.Interfaces.IConfigBasedFeature Clone()
        {
            // The base Clone creates the copy through GetCloneableModel. Here the mutable child
            // objects are deep copied so the copy shares none of them with the original.
            var rtn = base.Clone() as StoreFrontWebService;
            if (rtn == null) throw new NullReferenceException("StoreFrontWebService");

            rtn.Certificates = Certificates.Clone();
            rtn.Hmacs = Hmacs.Clone();
            rtn.TokenManagers = TokenManagers.Clone();
            rtn.Routing = Routing.Clone();
            rtn.CredentialWallet = CredentialWallet.Clone();
            rtn.HostingEnvironment = HostingEnvironment.Clone();
            rtn.RunAllManagedModulesForAllRequests = RunAllManagedModulesForAllRequests;
            return rtn;
        }

        /// <summary>
        /// Creates a new instance of the StoreFrontFeature without it's child objects populated. This new object can be populated with the 'Clone' method.
        /// </summary>
        /// <remarks>This should only be used by the config builder as part of the Clone method.</remarks>
        /// <returns>A basic instance of the StoreFrontFeature</returns>        
        protected override ConfigBasedFeature GetCloneableModel()
        {
            // populate is false, so this constructor does not read anything from the file; the
            // copy is filled in by Clone instead.
            return new StoreFrontWebService(SiteId, VirtualPath, FriendlyName, Configuration, TenantId, FeatureInstanceId, FeatureData, false);
        }

		#endregion

        #region Config IO
        /// <summary>
        /// Read and populates the model calss based on the current web.config on the file system.
        /// </summary>
        protected override void GetConfiguration()
        {
            // Resets the child objects so values left over from an earlier read cannot survive
            // when the configuration is read again.
            Initialize(SiteId, VirtualPath, FriendlyName);

            var objectManager = new ConfigObjectManager ( ManagerMap );
            objectManager.PopulateObjects ( Configuration, this );

            base.GetConfiguration();
        }


        /// <summary>
        /// Saves the current state of the model to the web config on the file system.
        /// </summary>
        protected override void SetConfiguration()
        {
            // Update <system.web>
            SaveSystemWeb();

            // Update <system.webServer>
            SaveSystemWebServer();

			// Update remaining objects
            var objectManager = new ConfigObjectManager ( ManagerMap );
            // Written after the two raw sections have been updated, and before the base class
            // saves.
            objectManager.SaveObjects ( Configuration, this );

            base.SetConfiguration();
        }

		#endregion

        #region Misc.Methods

        /// <summary>
        /// Outputs the friendly name and virtual path as a string.
        /// </summary>
        /// <returns>A string representation of this instance.</returns>
        public override string ToString()
        {
            return string.Format("{0}: {1}", FriendlyName, VirtualPath);
        }
        #endregion


        #region Private methods

        /// <summary>
        /// Populates the <hostingEnvironment> section from the Web.config.
        /// </summary>
        private void PopulateSystemWeb()
        {
            // If the section is missing, the value is left at the default set by Initialize.
            var configurationElement = Configuration.GetSection(webHostingEnvironmentPath);
            if (configurationElement == null) return;

            var xmldoc = new XmlDocument();
            if ( configurationElement.SectionInformation.GetRawXml()== null) return;
            
            // The raw XML of the section begins with its own element, so FirstChild is the
            // hostingEnvironment element itself.
            xmldoc.LoadXml(configurationElement.SectionInformation.GetRawXml());
            var rootNode = xmldoc.FirstChild;
            if (rootNode == null || rootNode.Attributes == null) return;
            var shadowCopyAtrribute = rootNode.Attributes[shadowCopyAttr];

            if (shadowCopyAtrribute != null)
            {
                HostingEnvironment.ShadowCopyBinAssemblies = Convert.ToBoolean(shadowCopyAtrribute.Value);
            }
            else
            {
                // A missing attribute is treated as true. The save logic relies on this rule.
                HostingEnvironment.ShadowCopyBinAssemblies = true;
            }
        }

        /// <summary>
        /// Saves the <hostingEnvironment> section from the Web.config.
        /// </summary>
        private void SaveSystemWeb()
        {
            var configurationElement = Configuration.GetSection(webHostingEnvironmentPath);
            if (configurationElement == null) return;

            // Only a false value is written to the file. A true value clears the section entirely,
            // which reads back as true because a missing attribute defaults to true.
            var updateXml = "<hostingEnvironment shadowCopyBinAssemblies=\"false\" />";

            if ( HostingEnvironment.ShadowCopyBinAssemblies)
            {
                updateXml = string.Empty;
            }

            configurationElement.SectionInformation.SetRawXml(updateXml);            
        }

        /// <summary>
        /// Populate the only WCF setting "runAllManagedModulesForAllRequest" as a member property
        /// </summary>
        private void PopulateSystemWebServer()
        {
            // Unlike the hostingEnvironment section, the result is used without a null check.
            var configurationElement = Configuration.GetSection("system.webServer");
            
            var xmldoc = new XmlDocument();
            if (configurationElement.SectionInformation.GetRawXml() == null) return;
            
            xmldoc.LoadXml(configurationElement.SectionInformation.GetRawXml());
            var rootNode = xmldoc.SelectSingleNode("/system.webServer/modules");
            if (rootNode == null || rootNode.Attributes == null) return;
            var wcfAttribtue = rootNode.Attributes[managedModulesAttrName];

            if (wcfAttribtue != null)
            {
                RunAllManagedModulesForAllRequests = Convert.ToBoolean(wcfAttribtue.Value);
            }
            else
            {
                // A missing attribute is read as false. The save logic removes the attribute when
                // the value is false, so the two stay in step.
                RunAllManagedModulesForAllRequests = false;
            }
        }

        /// <summary>
        /// Update the WCF Attribute Elements setting in Web.config.
        /// </summary>
        private void SaveSystemWebServer()
        {
            var configurationElement = Configuration.GetSection("system.webServer");
            var xmldoc = new XmlDocument();
            
            // checks if the <system.webserver> section contains anything or is empty.
            if (configurationElement.SectionInformation.GetRawXml() == null) return;

            // Loads the config file if it is not empty. 
            xmldoc.LoadXml(configurationElement.SectionInformation.GetRawXml());
            XmlNode rootNode = xmldoc.SelectSingleNode("/system.webServer/modules");
            XmlNode systemWebServerNode = xmldoc.SelectSingleNode("/system.webServer");

            if (rootNode != null && rootNode.Attributes != null)
            {
                // Updates the webconfig with the value in StoreFrontWebService file.
                if (RunAllManagedModulesForAllRequests)
                {
                    // The value is written in lower case, such as "true", to match the usual style
                    // of web.config attributes.
                    if (rootNode.Attributes[managedModulesAttrName] != null)
                    {
                        rootNode.Attributes[managedModulesAttrName].Value = RunAllManagedModulesForAllRequests.ToString().ToLower();
                    }
                    else
                    {
                        // this should never happen - but in case it does we have handling for it
                        rootNode = xmldoc.CreateElement("modules");
                        // This branch builds a second modules element. Its attribute value is
                        // written without lower casing.
                        var runAllManagedModulesForAllRequests = xmldoc.CreateAttribute(managedModulesAttrName);
                        runAllManagedModulesForAllRequests.Value = RunAllManagedModulesForAllRequests.ToString();
                        rootNode.Attributes.Append(runAllManagedModulesForAllRequests);
                        systemWebServerNode.AppendChild(rootNode);
                    }
                }
                // Deletes the attribute from the web.config if the value is set to false.
                else if (rootNode.Attributes[managedModulesAttrName] != null)
                {
                    // Removing the attribute restores the default of false, which matches how the
                    // populate step reads a missing attribute.
                    rootNode.Attributes.Remove(rootNode.Attributes[managedModulesAttrName]);
                }
            }
            // Saves the changes to the web.config file.
            configurationElement.SectionInformation.SetRawXml(xmldoc.InnerXml);
        }
        #endregion
    }
}
