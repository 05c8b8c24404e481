using System;
using System.Configuration;
using System.Xml;
using Obrotro.DeliveryServices.Framework.Tenant;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFrontConfiguration.Model.Common;

namespace Obrotro.StoreFrontConfiguration.Model
{
    /// <summary>
    ///     Provides a base config-based feature.  <para />
    ///     If config-based features need to be implemented to work with the Delivery Services configuration
    ///     infrastructure, developers should derive from this class.
    /// </summary>
    public class ConfigBasedFeature : IConfigBasedFeature
    {
        private const string skipManagedModulesAttrName = "skipManagedModules";
        /// <summary>
        /// The path is absolute from the raw section XML, whose root element is system.diagnostics.
        /// </summary>
        private const string traceListenersPath = "/system.diagnostics/sharedListeners";
        /// <summary>
        /// "//" searches the whole section, so the first applicationInitialization element anywhere
        /// in system.webServer is used.
        /// </summary>
        private const string applicationInitializationPath = "//applicationInitialization";

        /// <summary>
        /// ReadConfiguration replaces this field, so a Configuration object obtained earlier does
        /// not see later rereads.
        /// </summary>
        private Configuration configuration;

        /// <param name="configuration">Config-based feature configuration</param>
        /// <param name="tenantId">The tenant that owns the feature.</param>
        /// <param name="featureInstanceId"> Feature instance identifier</param>
        /// <param name="populate">
        ///     Determines if the class should attempt to populate itself with the appropriate information from
        ///     the configuration.
        /// </param>
        public ConfigBasedFeature(Configuration configuration, Guid tenantId, Guid featureInstanceId,
            bool populate = true)
            : this(tenantId)
        {
            // The chained constructor has already set TenantId, mapping an empty Guid to the
            // default tenant.
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }
            if (featureInstanceId == Guid.Empty)
            {
                throw new ArgumentException("featureInstanceId cannot be an empty Guid.", "featureInstanceId");
            }
            this.configuration = configuration;
            this.FeatureInstanceId = featureInstanceId;
            // Both objects are created before populating, so the Populate methods always have a
            // target. They stay at their defaults when populate is false.
            this.Diagnostics = new ServiceDiagnostics();
            this.ApplicationInitialization = new ApplicationInitialization();
            if (populate)
            {
                // Populating reads the system.diagnostics and system.webServer sections, so both
                // must be resolvable in this configuration.
                this.PopulateTraceListener();
                this.PopulateApplicationInitialisation();
            }
        }

        /// <summary>
        ///     Constructor for productGroup plugins which reference this LocalFeature for a default implementation
        ///     which would not populate configuration.
        /// </summary>
        /// <param name="tenantId">Tenant identifier.</param>
        protected ConfigBasedFeature(Guid tenantId)
        {
            // TenantId is never Guid.Empty: the empty Guid maps to the framework default, and
            // Clone only copies from another instance.
            this.TenantId = tenantId == Guid.Empty ? FrameworkTenant.DefaultTenantId : tenantId;
        }

        /// <summary>
        ///     Gets current application's configuration object
        /// </summary>
        public Configuration Configuration
        {
            get { return configuration; }
        }

        /// <summary>
        ///     Gets a corresponding configuration file of the feature instance
        /// </summary>
        public string ConfigurationFile
        {
            get
            {
                // Null only for an instance built through the protected constructor, which leaves
                // configuration unset.
                return null != Configuration ? Configuration.FilePath : null;
            }
        }

        /// <summary>
        ///     Feature instance Id
        /// </summary>
        public Guid FeatureInstanceId { get; private set; }

        /// <summary>
        ///     Tenant this instance belongs to.
        /// </summary>
        public Guid TenantId { get; private set; }

        /// <summary>
        ///     Service diagnostics that hold shared trace listeners for the store service.
        /// </summary>
        public ServiceDiagnostics Diagnostics { get; set; }

        /// <summary>
        /// Application initialization
        /// </summary>
        public ApplicationInitialization ApplicationInitialization { get; set; }

        /// <summary>
        ///     Save changes to the config file for the service to pick up changes
        /// </summary>
        public virtual void Save()
        {
            // The file is reread first, so in-memory values are written onto its current contents
            // and edits made to the file since loading are kept. Modified mode then writes only
            // changed settings.
            ReadConfiguration();
            SetConfiguration();
            Configuration.Save(ConfigurationSaveMode.Modified);
        }

        /// <summary>
        ///     Returns the ConfigurationFile for this service
        /// </summary>
        /// <returns>String representation of ConfigurationFile</returns>
        public override string ToString()
        {
            return Configuration.FilePath;
        }

        /// <summary>
        ///     Creates a clone of this instance that can be safely manipulated to recreate a feature instance.
        /// </summary>
        /// <returns>A clone of this instance</returns>
        public virtual IConfigBasedFeature Clone()
        {
            // The model is built populated from the configuration. Its diagnostics and
            // initialization are then replaced with deep copies of this instance's values, so
            // edits to the clone do not reach this instance.
            ConfigBasedFeature cloneableModel = GetCloneableModel();
            cloneableModel.Diagnostics = this.Diagnostics.Clone();
            cloneableModel.ApplicationInitialization = this.ApplicationInitialization.Clone();
            // Copied explicitly so the clone keeps this tenant whatever GetCloneableModel passed.
            cloneableModel.TenantId = this.TenantId;

            return cloneableModel;
        }

        /// <summary>
        /// Reloads back the configuration file.
        /// </summary>
        public virtual void Reload()
        {
            // Order matters. The file is reread first, so GetConfiguration and both Populate
            // methods see the current file, not the cached Configuration.
            ReadConfiguration();
            GetConfiguration();
            PopulateTraceListener();
            PopulateApplicationInitialisation();
        }
        #region Internal Interface

        /// <summary>
        ///     When implemented, this method provides a clone of the instance. In addition to the
        ///     cloned instance used by the Clone() method, Delivery Services infrastructure uses this
        ///     cloned instance for the Save() purposes that will be done within the framework.
        /// </summary>
        /// <returns>An IConfigBasedFeature instance.</returns>
        protected virtual ConfigBasedFeature GetCloneableModel()
        {
            // The clone is built with populate true, so it reads the shared Configuration before
            // Clone overwrites its values.
            return new ConfigBasedFeature(this.Configuration, this.TenantId, this.FeatureInstanceId);
        }

        /// <summary>
        ///     When implemented, this method should set the feature's configuration using the feature's instance variables.
        /// </summary>
        protected virtual void SetConfiguration()
        {
            // An override that does not call this base leaves trace listeners and application
            // initialization unsaved.
            SaveTraceListener();
            SaveApplicationInitialisation();
        }

        /// <summary>
        ///     When overridden in a derived class, this method should retrieve the feature's configuration and assign the
        ///     information to the feature.
        /// </summary>
        protected virtual void GetConfiguration()
        {
            // no-op
        }
        #endregion

        /// <summary>
        /// Reads the configuration file into memory
        /// </summary>
        private void ReadConfiguration()
        {
            // The same path is opened afresh. ConfigurationUserLevel.None reads that file without
            // any user-level files.
            var configurationFileMap = new ExeConfigurationFileMap {ExeConfigFilename = Configuration.FilePath};
            configuration = ConfigurationManager.OpenMappedExeConfiguration(configurationFileMap, ConfigurationUserLevel.None);
        }

        /// <summary>
        /// Populates the TraceListener class from the configuration
        /// </summary>
        private void PopulateTraceListener()
        {
            // Cleared first so a reread leaves no stale entries. Each early return below leaves
            // the dictionary empty.
            Diagnostics.SharedListeners.Clear();
            ConfigurationSection section = Configuration.GetSection("system.diagnostics");

            var xmlDoc = new XmlDocument();
            // Null raw XML means the section has no content in the file, so no listeners are
            // loaded.
            string rawXml = section.SectionInformation.GetRawXml();
            if (rawXml == null)
            {
                return;
            }
            xmlDoc.LoadXml(rawXml);
            XmlNode tracingNode = xmlDoc.SelectSingleNode(traceListenersPath);
            if (tracingNode == null)
            {
                return;
            }
            // Children without attributes, such as comments and whitespace, are skipped. name,
            // type, initializeData and maxFileSizeKB are required and read without null checks. A
            // repeated name throws from Dictionary.Add.
            foreach (XmlNode listener in tracingNode.ChildNodes)
            {
                if (listener.Attributes != null)
                {
                    // Missing cloud attributes become "empty..." marker strings or zero. On a
                    // cloud server SaveTraceListener writes those markers back as attribute
                    // values.
                    if (ServerInfo.LocalServer.IsCloudServer)
                    {
                        // A missing fileCount means 3, the same value SaveTraceListener leaves out
                        // on write.
                        var attrFileCount = listener.Attributes["fileCount"];
                        Diagnostics.SharedListeners.Add(listener.Attributes["name"].Value,
                        new SharedListener(listener.Attributes["name"].Value,
                            listener.Attributes["type"].Value,
                            listener.Attributes["initializeData"].Value,
                            Convert.ToInt64(listener.Attributes["maxFileSizeKB"].Value),
                            attrFileCount != null ? Convert.ToInt32(attrFileCount.Value) : 3,
                            listener.Attributes["hostBaseUrl"] == null ? "emptyHostBaseUrl" : listener.Attributes["hostBaseUrl"].Value,
                            listener.Attributes["serviceType"] == null ? "emptyServiceType" : listener.Attributes["serviceType"].Value,
                            listener.Attributes["siteId"] == null ? "emptySiteId" : listener.Attributes["siteId"].Value,
                            listener.Attributes["endPointUrl"] == null ? "emptyEndPointUrl" : listener.Attributes["endPointUrl"].Value,
                            listener.Attributes["cloudProvider"] == null ? "emptyCloudProvider" : listener.Attributes["cloudProvider"].Value,
                            listener.Attributes["authToken"] == null ? "emptyAuthToken" : listener.Attributes["authToken"].Value,
                            listener.Attributes["flushInterval"] == null ? 0 : Convert.ToInt64(listener.Attributes["flushInterval"].Value),
                            listener.Attributes["tracesPerRequest"] == null ? 0 : Convert.ToInt32(listener.Attributes["tracesPerRequest"].Value)));
                    }
                    else
                    {
                        // Off the cloud, cloud attributes are not read, so the listener's cloud
                        // properties stay null and zero.
                        var attrFileCount = listener.Attributes["fileCount"];
                        Diagnostics.SharedListeners.Add(listener.Attributes["name"].Value,
                            new SharedListener(listener.Attributes["name"].Value,
                                listener.Attributes["type"].Value,
                                listener.Attributes["initializeData"].Value,
                                Convert.ToInt64(listener.Attributes["maxFileSizeKB"].Value),
                                attrFileCount != null ? Convert.ToInt32(attrFileCount.Value) : 3));
                    }
                }
                
            }
        }

        /// <summary>
        /// Saves the TraceListener configuration
        /// </summary>
        private void SaveTraceListener()
        {
            // If the section content or the sharedListeners element is missing, nothing is
            // written. Listeners are then not saved at all.
            ConfigurationSection section = Configuration.GetSection("system.diagnostics");

            var xmlDoc = new XmlDocument();
            string rawXml = section.SectionInformation.GetRawXml();
            if (rawXml == null)
            {
                return;
            }
            xmlDoc.LoadXml(rawXml);
            XmlNode tracingNode = xmlDoc.SelectSingleNode(traceListenersPath);
            if (tracingNode == null)
            {
                return;
            }
            // RemoveAll drops the element's children and also its own attributes. Each listener is
            // then rebuilt as an "add" element in dictionary order, so attributes SharedListener
            // does not model are lost.
            tracingNode.RemoveAll();
            foreach (string key in Diagnostics.SharedListeners.Keys)
            {
                var listener = Diagnostics.SharedListeners[key];
                var newListener = xmlDoc.CreateElement("add");
                newListener.SetAttribute("name", listener.Name);
                newListener.SetAttribute("type", listener.Type);
                newListener.SetAttribute("initializeData", listener.InitializeData);
                newListener.SetAttribute("maxFileSizeKB", listener.MaxFileSizeKb.ToString());
                // 3 is left out so it round-trips with the default applied on read.
                if (listener.FileCount != 3)
                {
                    newListener.SetAttribute("fileCount", listener.FileCount.ToString());
                }
                else
                {
                    newListener.RemoveAttribute("fileCount");
                }                
                // Cloud attributes are written only on cloud servers. Elsewhere they vanish from
                // the file, since RemoveAll cleared the old elements.
                if (ServerInfo.LocalServer.IsCloudServer)
                {
                    newListener.SetAttribute("hostBaseUrl", listener.HostBaseUrl);
                    newListener.SetAttribute("serviceType", listener.ServiceType);
                    newListener.SetAttribute("siteId", listener.SiteId);
                    newListener.SetAttribute("endPointUrl", listener.EndPointUrl);
                    newListener.SetAttribute("cloudProvider", listener.CloudProvider);
                    newListener.SetAttribute("authToken", listener.AuthToken);
                    newListener.SetAttribute("flushInterval", listener.FlushInterval.ToString());
                    newListener.SetAttribute("tracesPerRequest", listener.TracesPerRequest.ToString());
                }
                tracingNode.AppendChild(newListener);
            }
            // Only the in-memory section changes here. Save writes it to disk afterwards.
            section.SectionInformation.SetRawXml(xmlDoc.InnerXml);
        }

        /// <summary>
        /// Populates the ApplicationInitialisation class from the configuration
        /// </summary>
        private void PopulateApplicationInitialisation()
        {
            ConfigurationSection section = Configuration.GetSection("system.webServer");

            var xmlDoc = new XmlDocument();
            string rawXml = section.SectionInformation.GetRawXml();
            if (rawXml == null)
            {
                return;
            }

            xmlDoc.LoadXml(section.SectionInformation.GetRawXml());
            XmlNode applicationInit = xmlDoc.SelectSingleNode(applicationInitializationPath);
            // With no applicationInitialization element, SkipManagedModules keeps its current
            // value, also on Reload.
            if (applicationInit != null && applicationInit.Attributes != null)
            {
                XmlAttribute skipManagedModules = applicationInit.Attributes[skipManagedModulesAttrName];
                if (skipManagedModules != null)
                {
                    // Convert.ToBoolean accepts "true" or "false" in any case, with surrounding
                    // whitespace. Other text throws FormatException.
                    this.ApplicationInitialization.SkipManagedModules =
                        Convert.ToBoolean(skipManagedModules.Value);
                }
                else
                {
                    // A missing attribute means false.
                    this.ApplicationInitialization.SkipManagedModules = false;
                }
            }
        }

        /// <summary>
        /// Saves the ApplicationInitialisation objects
        /// </summary>
        private void SaveApplicationInitialisation()
        {
            ConfigurationSection section = Configuration.GetSection("system.webServer");
            var xmlDoc = new XmlDocument();
            string rawXml = section.SectionInformation.GetRawXml();
            if (rawXml == null)
            {
                return;
            }
            xmlDoc.LoadXml(rawXml);
            XmlNode applicationInit = xmlDoc.SelectSingleNode(applicationInitializationPath);
            if (applicationInit != null && applicationInit.Attributes != null)
            {
                // Only true is stored. False is represented by removing the attribute.
                if (this.ApplicationInitialization.SkipManagedModules)
                {
                    if (applicationInit.Attributes[skipManagedModulesAttrName] != null)
                    {
                        applicationInit.Attributes[skipManagedModulesAttrName].Value = this.ApplicationInitialization.SkipManagedModules.ToString().ToLower();
                    }
                    else
                    {
                        XmlAttribute skipManagedModules = xmlDoc.CreateAttribute(skipManagedModulesAttrName);
                        // A new attribute is written as "True" from bool.ToString(), while an
                        // existing one gets "true". The read side accepts both.
                        skipManagedModules.Value = this.ApplicationInitialization.SkipManagedModules.ToString();
                        applicationInit.Attributes.Append(skipManagedModules);
                    }
                }
                else if (applicationInit.Attributes[skipManagedModulesAttrName] != null)
                {
                    applicationInit.Attributes.Remove(applicationInit.Attributes[skipManagedModulesAttrName]);
                }
            }
            // Runs even when no element was found, rewriting the section with its parsed XML
            // unchanged.
            section.SectionInformation.SetRawXml(xmlDoc.InnerXml);
        }
    }
}
