using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;

using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFrontConfiguration.Manager;
using Obrotro.StoreFrontConfiguration.Model;

namespace Obrotro.StoreFront.Model.Store
{
    /// <summary>
    /// A class to represent the settings associated with a Pna Redirection service
    /// </summary>
    [Description("A .NET class representing the configuration of a StoreFront Pna Redirection service")]
    public class PnaRedirectService : StoreFrontWebService
    {
        /// <summary>
        /// This map is built once in the static constructor. It ties the "pnaRedirect"
        /// configuration section to the PnaRedirect property.
        /// </summary>
        private static readonly ConfigObjectManagerMap ManagerMap;
    #region External Properties

        /// <summary>
        /// Gets the Store service virtual path of the clone of the PNA Redirect service.
        /// </summary>
        public string StoreServiceVirtualPath
        {
            get
            {
                // Both levels are checked because PnaRedirect and its URL can each be null before
                // the configuration is loaded.
                if (PnaRedirect != null && PnaRedirect.XmlConfigUrl != null)
                {
                    // The match ignores case. For example, the path
                    // "/Obrotro/Store/PNAgent/config.xml" gives "/Obrotro/Store".
                    var indexOf = PnaRedirect.XmlConfigUrl.AbsolutePath.IndexOf("/PNAgent/config.xml", StringComparison.OrdinalIgnoreCase);
                    if (indexOf == -1)
                    {
                        // A URL without the "/PNAgent/config.xml" segment has no Store path to
                        // extract.
                        return null;
                    }
                    return PnaRedirect.XmlConfigUrl.AbsolutePath.Substring(0, indexOf);
                }

                return null;
            }
        }

    #endregion

    #region Construct Dispose

        /// <summary>
        /// Initializes an instance of the StoreFrontService for that has been retrieved from a different service and requires building up to look like the Service configuration singular instance.
        /// </summary>
        /// <param name="siteId">The site identifier.</param>
        /// <param name="virtualPath">The virtual path.</param>
        /// <param name="friendlyName">Name of the virtual.</param>
        /// <param name="configuration">The configuration.</param>
        /// <param name="tenantId">Tenant being configured for.</param>
        /// <param name="featureInstanceId">ID of the instance.</param>
        /// <param name="featureData">Tooling information</param>
        /// <param name="populate">if set to <c>true</c> [populate].</param>
        /// <exception cref="System.ArgumentNullException">
        /// siteId
        /// or
        /// virtualPath
        /// or
        /// friendlyName
        /// or
        /// configuration
        /// </exception>
        public PnaRedirectService(long siteId, string virtualPath, string friendlyName, System.Configuration.Configuration configuration, Guid tenantId, Guid featureInstanceId, Dictionary<string, string> featureData, bool populate = true)
            : base(siteId, virtualPath, friendlyName, configuration, tenantId, featureInstanceId, featureData, populate)
        {
            // FeatureData is reset first, and is only replaced by the passed data when the
            // configuration is populated.
            Initialize();

            if (populate)
            {
                // When populate is false, as in GetCloneableModel, nothing is read from the file.
                // This lets the clone path build a shell and fill it itself.
                new ConfigObjectManager(ManagerMap).PopulateObjects(configuration, this);
                FeatureData = featureData;
            }
        }


        /// <summary>
        /// Intializes a Pna Redirect Service
        /// </summary>
        /// <param name="siteId">The Site Identifier that the site resides under</param>
        /// <param name="virtualPath">The virtual path to the Pna Redirect service</param>
        /// <param name="friendlyName">The Friendly name of the virtual path (i.e. this is what will appear in the drop down list of URLs when the administrator is configuring a IIS web site)</param>
        /// <param name="tenantId">Tenant being configured for.</param>
        protected PnaRedirectService(long siteId, string virtualPath, string friendlyName, Guid tenantId)
            : base(siteId, virtualPath, friendlyName, tenantId)
        {
            Initialize();
        }
    #endregion

    #region External members
        /// <summary>
        /// Gets the pna redirect.
        /// </summary>
        public PnaRedirect PnaRedirect
        {
            get;
            set;
        }

        static PnaRedirectService()
        {
            // The map entry is registered with the section name "pnaRedirect", which the
            // configuration manager uses to find the section.
            var objectManagerMap = new ConfigObjectManagerMap(null, null, null);
            objectManagerMap.Add("pnaRedirect", new PropertyConfigObjectManagerMapItem<PnaRedirectService, PnaRedirect>(x => x.PnaRedirect));

            ManagerMap = objectManagerMap;
        }
        private void Initialize()
        {
            FeatureData = new Dictionary<string, string>();
        }

        /// <summary>
        /// Reload the site from file.
        /// </summary>
        public override void Reload()
        {
            // FeatureData is cleared before the base reload runs, so stale entries do not survive
            // a reload.
            Initialize();
            base.Reload();
        }

        /// <summary>
        /// Clone this instance
        /// </summary>
        /// <returns> A clone of this instance </returns>
        public override IConfigBasedFeature Clone()
        {
            // base.Clone is expected to build its copy through GetCloneableModel, which makes a
            // PnaRedirectService. Any other type is turned into an exception here.
            var clonedInstance = base.Clone() as PnaRedirectService;

            if (clonedInstance == null)
            {
                throw new NullReferenceException("PnaRedirectService");
            }
                
            // This throws if PnaRedirect is null.
            clonedInstance.PnaRedirect = PnaRedirect.Clone();


            return clonedInstance;
        }

    #endregion
    #region Sub class override
        /// <summary>
        /// Get configuration from a configuration file into the internal model
        /// </summary>
        protected override void GetConfiguration()
        {
            // The PNA section is read before the base configuration is read.
            Initialize();
            new ConfigObjectManager(ManagerMap).PopulateObjects(Configuration, this);
            base.GetConfiguration();
        }

        /// <summary>
        /// Set configuration into the configuration file from the internal model
        /// </summary>
        protected override void SetConfiguration()
        {
            // The PNA section is written into Configuration before the base class saves.
            new ConfigObjectManager(ManagerMap).SaveObjects(Configuration, this);
            base.SetConfiguration();
        }

        /// <summary>
        /// Copy this instance, without doing a deep copy.
        /// </summary>
        protected override ConfigBasedFeature GetCloneableModel()
        {
            // populate is false, so the shallow copy does not read the file again.
            return new PnaRedirectService(SiteId, VirtualPath, FriendlyName, Configuration, TenantId, FeatureInstanceId, FeatureData, false);
        }
        #endregion
    }
}
