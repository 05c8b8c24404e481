/*
 * Models a roaming service feature whose Roaming records, CAS configuration and roaming settings
 * are loaded from and saved to a System.Configuration through ConfigObjectManager. A static map
 * binds the "roamingRecords" and "casConfiguration" entries to properties, and binds an entry
 * under an empty key to the dynamic settings callbacks. The populating constructor,
 * GetConfiguration and Reload all call Initialize first, so loading always starts from fresh
 * objects. AddGlobalService and AddGlobalAccount append records to Roaming after a duplicate
 * check.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Linq.Expressions;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFrontConfiguration;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFrontConfiguration.Manager;
using Obrotro.StoreFrontConfiguration.Model;
using System.Diagnostics;

namespace Obrotro.StoreFront.Model.Roaming
{
    /// <summary>
    /// A .NET class representing the metadata of a StoreFront service for roaming
    /// </summary>
    [System.ComponentModel.Description("A .NET class representing the configuration of a StoreFront Roaming service")]
    public class RoamingService : StoreFrontWebService
    {
        /// <summary>
        /// Built once by the static constructor and shared by every instance; each load or save
        /// wraps it in a new ConfigObjectManager.
        /// </summary>
        static readonly ConfigObjectManagerMap ManagerMap;

        static RoamingService()
        {
            var map = new ConfigObjectManagerMap();
            map.Add(string.Empty, new ConfigObjectManagerMapItem(DynamicSettingsPopulator, DynamicSettingsSaver));
            // The lambdas pick the property that the named configuration entry is read into and
            // written from.
            map.Add("roamingRecords", new PropertyConfigObjectManagerMapItem<RoamingService, Roaming>(x => x.Roaming));
            map.Add("casConfiguration", new PropertyConfigObjectManagerMapItem<RoamingService, CasConfiguration>(x => x.CasConfiguration));
            ManagerMap = map;
        }

        /// <summary>
        /// Roaming Service
        /// </summary>
        public Roaming Roaming { get; set; }

        /// <summary>
        /// CasConfiguration
        /// </summary>
        public CasConfiguration CasConfiguration { get; set; }

        /// <summary>
        /// Roaming Settings
        /// </summary>
        public RoamingSettings RoamingSettings { get; set; }

        /// <summary>
        /// With populate set to false nothing is read from the configuration; GetCloneableModel
        /// uses that form.
        /// </summary>
        public RoamingService(long siteId, string virtualPath, string friendlyName, System.Configuration.Configuration configuration, Guid tenantId, Guid featureInstanceId, Dictionary<string, string> featureData, bool populate = true)
            : base(siteId, virtualPath, friendlyName, configuration, tenantId, featureInstanceId, featureData, populate)
        {
            // Runs before populating because the map's property items and DynamicSettingsPopulator
            // write into these objects.
            Initialize();

            if (populate)
            {
                new ConfigObjectManager(ManagerMap).PopulateObjects(configuration, this);
                // Initialize replaced FeatureData with an empty dictionary, so this puts back the
                // caller's dictionary. Without populate the instance keeps the empty one.
                FeatureData = featureData;
            }
        }

        protected RoamingService(long siteId, string virtualPath, string friendlyName, Guid tenantId)
            : base(siteId, virtualPath, friendlyName, tenantId)
        {
            Initialize();
        }

        /// <summary>
        /// Discards all loaded state. Without it, a second populate would call RoamingSettings.Add
        /// for the same section names on the old collection.
        /// </summary>
        private void Initialize()
        {
            Roaming = new Roaming();
            CasConfiguration = new CasConfiguration();
            RoamingSettings = new RoamingSettings();
            FeatureData = new Dictionary<string, string>();
            RoamingSettings = new RoamingSettings();
        }

        /// <summary>
        /// Clears the model before base.Reload so the reload starts from empty objects.
        /// </summary>
        public override void Reload()
        {
            Initialize();
            base.Reload();
        }

        /// <summary>
        /// If base.Clone does not return a RoamingService, the cast yields null and a
        /// NullReferenceException is thrown. Otherwise the three objects are replaced with the
        /// results of their own Clone methods instead of being shared with this instance.
        /// </summary>
        public override IConfigBasedFeature Clone()
        {
            var clone = (base.Clone() as RoamingService);

            if (clone == null)
            {
                throw new NullReferenceException("WebReceiverService");
            }

            clone.Roaming = Roaming.Clone();
            clone.CasConfiguration = CasConfiguration.Clone();
            clone.RoamingSettings = RoamingSettings.Clone();
            return clone;
        }

        protected override ConfigBasedFeature GetCloneableModel()
        {
            // Passes populate as false, so the new model is not loaded and its FeatureData stays
            // the empty dictionary from Initialize, not the one passed in.
            return new RoamingService(SiteId, VirtualPath, FriendlyName, Configuration, TenantId, FeatureInstanceId, FeatureData, false);
        }

        public override string ToString()
        {
            return string.Format("{0}: {1}", FriendlyName, VirtualPath);
        }

        /// <summary>
        /// Order matters: reset, fill this model from the configuration, then let the base class
        /// load its own part.
        /// </summary>
        protected override void GetConfiguration()
        {
            Initialize();
            new ConfigObjectManager(ManagerMap).PopulateObjects(Configuration, this);
            base.GetConfiguration();
        }

        /// <summary>
        /// Writes this model's objects into the configuration before the base class saves its part.
        /// </summary>
        protected override void SetConfiguration()
        {
            new ConfigObjectManager(ManagerMap).SaveObjects(Configuration, this);
            base.SetConfiguration();
        }

        /// <summary>
        /// Adds a global service
        /// </summary>
        /// <param name="service">The Store Service</param>
        /// <param name="serviceId">The service Id</param>
        /// <param name="serviceDescription">The service description</param>
        /// <param name="serviceName">The service name</param>
        /// <param name="serviceAddress">The service address</param>
        /// <param name="vpnService">Whether or not this is a VPN service</param>
        /// <returns>The new ServiceRecord; throws if it already exists</returns>
        public ServiceRecord AddGlobalService(StoreService service, string serviceId, string serviceDescription, string serviceName, string serviceAddress, bool vpnService = false)
        {
            if (service == null)
            {
                throw new ArgumentNullException("service");
            }

            // Placed after the null check on service because it reads service.VirtualPath.
            Trace.WriteLine(string.Format("RoamingService::AddGlobalService: Configuring GlobalService for: {0}", service.VirtualPath));

            if (serviceId == null)
            {
                throw new ArgumentNullException("serviceId");
            }
            if (serviceDescription == null)
            {
                throw new ArgumentNullException("serviceDescription");
            }
            if (serviceName == null)
            {
                throw new ArgumentNullException("serviceName");
            }
            if (serviceAddress == null)
            {
                throw new ArgumentNullException("serviceAddress");
            }

            // A VPN record's ref is built from the store's ServiceRef with the VPN format
            // constant, while other records use ServiceRef unchanged. The duplicate check uses
            // this derived ref, so one store can have both a plain record and a VPN record.
            var serviceRecordRef = vpnService ? string.Format(StringFormatConstants.Roaming.ServiceRecordVpnAccountFormat, service.ServiceRef) : service.ServiceRef;
            
            // Bail if this service already exists
            if (Roaming.ServiceRecords.Exists(sr => sr.ServiceRef.Equals(serviceRecordRef)))
            {
                // Nothing is added to Roaming when this throws.
                throw new Exception(string.Format("Service '{0}' already exists", serviceRecordRef));
            }

            // VPN records get a "VPN - " name prefix, an empty address and type VPN; for example
            // "Sales" becomes "VPN - Sales". Other records keep the address and get type Store.
            var sRecord = new ServiceRecord(serviceRecordRef)
            {
                Id = serviceId,
                Description = serviceDescription,
                Name = vpnService ? string.Format("VPN - {0}", serviceName) : serviceName,
                Address = vpnService ? string.Empty : serviceAddress,
                Type = vpnService ? ServiceType.VPN : ServiceType.Store
            };

            Roaming.ServiceRecords.Add(sRecord);

            return sRecord;
        }

        /// <summary>
        /// Rejects a duplicate account Id with a case-sensitive Equals. The new account links only
        /// to storeService.ServiceRef, never to a VPN-formatted ref. It is added to
        /// Roaming.Accounts only after all other steps have run.
        /// </summary>
        public Account AddGlobalAccount(StoreService storeService, string accountId, string accountName, string accountDescription, bool accountPublished, UpdaterType accountUpdaterType, RemoteAccessType accountRemoteAccessType, bool anonymous = false)
        {
            Trace.WriteLine(string.Format("RoamingService::AddGlobalAccount: Configuring GlobalService for: {0}", accountName));

            if (accountId == null)
            {
                throw new ArgumentNullException("accountId");
            }
            if (accountName == null)
            {
                throw new ArgumentNullException("accountName");
            }
            if (accountDescription == null)
            {
                throw new ArgumentNullException("accountDescription");
            }
           
            // Bail if this account already exists
            if (Roaming.Accounts.Any(acc => acc.Id.Equals(accountId)))
            {
                throw new Exception(string.Format("Account '{0}' already exists", accountId));
            }
            var account = new Account(accountId){ Name = accountName, Description = accountDescription, Published = accountPublished, UpdaterType = accountUpdaterType, RemoteAccessType = accountRemoteAccessType};
         
            account.AnnotatedServiceRecords.Add(new AnnotatedServiceRecord {ServiceRef = storeService.ServiceRef});

            if (anonymous)
            {
                // Anonymous accounts get both properties set to bool.TrueString ("True"); other
                // accounts get neither.
                account.Metadata.Properties.Add("Anonymous", bool.TrueString);
                account.Metadata.Properties.Add("LockedDown", bool.TrueString);
            }
            Roaming.Accounts.Add(account);
            return account;

        }

        /// <summary>
        /// Sections that do not implement IRoamingSettingsSection are ignored. Each matching
        /// section's object is stored in RoamingSettings under its SectionName.
        /// </summary>
        private static void DynamicSettingsPopulator(object configObject, IConfigManagementSection section)
        {
            var receiver = (RoamingService)configObject;
            if (section is IRoamingSettingsSection)
            {
                receiver.RoamingSettings.Add(section.SectionName, (IRoamingSettingsObject)((IConfigManagement)section).Get());
            }
        }

        /// <summary>
        /// Looks the settings object up by SectionName, so saving relies on that name having been
        /// added to RoamingSettings, for example by DynamicSettingsPopulator.
        /// </summary>
        private static void DynamicSettingsSaver(object configObject, IConfigManagementSection section)
        {
            var receiver = (RoamingService)configObject;
            if (section is IRoamingSettingsSection)
            {
                ((IConfigManagement)section).Set(receiver.RoamingSettings[section.SectionName]);
            }
        }

    }

}
