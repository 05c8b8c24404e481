/*
 * Models a domain Windows service as a tenant feature: a name plus one Kerberos section holding a
 * domain hint. A static map, built once per type, binds the "kerberosAuthentication" configuration
 * key to the KerberosSettings property. The constructor, GetConfiguration and SetConfiguration
 * each build a ConfigObjectManager over that map, either to fill this object from the
 * Configuration or to save it back. Initialize swaps in a blank KerberosSettings before each load,
 * so values from an earlier load don't linger.
 */
namespace Obrotro.StoreFront.Model.WindowsServices.Domain
{
    using System;
    using System.Configuration;
    using System.Linq.Expressions;

    using ConfigurationManager = StoreFrontConfiguration.Manager.ConfigObjectManager;

    using ConfigObjectManager = StoreFrontConfiguration.Manager.ConfigObjectManager;
    using ConfigObjectManagerMap = StoreFrontConfiguration.Manager.ConfigObjectManagerMap;
    using IConfigBasedFeature = StoreFrontConfiguration.Interfaces.IConfigBasedFeature;
    using IConfigObject = StoreFrontConfiguration.Interfaces.IConfigObject;
    
    using IConfigObjectManagerMapItem = StoreFrontConfiguration.Interfaces.IConfigObjectManagerMapItem;
    using PropertyConfigObjectManagerMapItem = StoreFrontConfiguration.Manager.PropertyConfigObjectManagerMapItem<DomainService, KerberosSettings>;

    using ConfigBasedFeature = StoreFrontConfiguration.Model.ConfigBasedFeature;
    
    using ServiceHost = Common.ServiceHost;

    public class DomainService : StoreFrontWindowsService
    {
        /// <summary>
        /// Shared by every instance and assigned only in the static constructor, so it is ready
        /// before any constructor or override uses it.
        /// </summary>
        private static readonly ConfigObjectManagerMap ManagerMap;
        
        public string Name { get; set; }

        public KerberosSettings KerberosSettings { get; set; }

        /// <summary>
        /// With populate false, nothing is read from configuration and KerberosSettings stays an
        /// empty instance with a null DomainHint.
        /// </summary>
        public DomainService(Configuration configuration, Guid tenantId, Guid featureInstanceId, string name, bool populate = true)
            : base(configuration, tenantId, featureInstanceId)
        {
            // Runs before population so KerberosSettings is never null, even when populate is
            // false.
            this.Initialize();
            this.Name = name;
            if(populate)
            {                
                ConfigurationManager configManager = new ConfigObjectManager(ManagerMap);
                configManager.PopulateObjects(configuration, this);
            }
        }

        private void Initialize()
        {
            this.KerberosSettings = new KerberosSettings();
        }
        
        /// <summary>
        /// Resets the Kerberos section to a blank instance before the base reload runs.
        /// </summary>
        public override void Reload()
        {
            this.Initialize();
            base.Reload();
        }

        /// <summary>
        /// The order matters: clear the settings, fill the mapped sections from Configuration, then
        /// let the base class read its own part.
        /// </summary>
        protected override void GetConfiguration()
        {
            this.Initialize();
            
            ConfigurationManager configManager = new ConfigObjectManager(ManagerMap);
            configManager.PopulateObjects(this.Configuration, this);

            base.GetConfiguration();
        }

        /// <summary>
        /// Writes the mapped Kerberos section into Configuration before the base class saves its
        /// own part.
        /// </summary>
        protected override void SetConfiguration()
        {
            ConfigurationManager configManager = new ConfigObjectManager(ManagerMap);
            configManager.SaveObjects(this.Configuration, this);

            base.SetConfiguration();
        }

        static DomainService()
        {
            // The map holds one entry, so this is the only section the manager reads or writes for
            // this type.
            ConfigObjectManagerMap map = new ConfigObjectManagerMap(null, null, null);
            map.Add("kerberosAuthentication", new PropertyConfigObjectManagerMapItem(x => x.KerberosSettings));
            ManagerMap = map;
        }
    }

    public class KerberosSettings : IConfigObject
    {
        public string DomainHint { get; set; }

        public KerberosSettings()
        {
        }

        public KerberosSettings(string domainHint)
        {
            this.DomainHint = domainHint;
        }

        /// <summary>
        /// Returns a new instance with the same DomainHint; strings are immutable, so sharing the
        /// reference leaves the two copies independent.
        /// </summary>
        public KerberosSettings Clone()
        {
            KerberosSettings clone = new KerberosSettings(this.DomainHint);
            return clone;
        }

        /// <summary>
        /// For example, a DomainHint of "corp" gives "DomainHint: corp", and a null hint gives
        /// "DomainHint: ".
        /// </summary>
        public override string ToString()
        {
            return string.Format("DomainHint: {0}", this.DomainHint);
        }
    }
}
