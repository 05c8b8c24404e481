namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    using System;
    using System.Configuration;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using Obrotro.DeliveryServices.Configuration;
    using StoreFront.Model.Roaming;
    using Web.Route.Configuration;
    using Web.Route.Configuration.Interfaces;
    using StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// Configuration section for settings related to roaming records
    /// </summary>
    public class RoamingRecordsSection : ConfigurationSection, IRouteTableElementProvider, IConfigManagementSection, IConfigManagement
    {
        /// <summary>
        /// Name of the Route table attribute.
        /// </summary>
        private const string RouteTableAttribute = "routeTable";

        /// <summary>
        /// Name of the Common data attribute.
        /// </summary>
        private const string CommonDataAttribute = "commonData";

        /// <summary>
        /// Name of the Gateways element.
        /// </summary>
        private const string GatewaysElementName = "gateways";

        /// <summary>
        /// Name of the Beacons element.
        /// </summary>
        private const string BeaconsElementName = "beacons";

        /// <summary>
        /// Name of the Service records element.
        /// </summary>
        private const string ServiceRecordsElementName = "serviceRecords";

        /// <summary>
        /// Name of the Accounts element.
        /// </summary>
        private const string AccountsElementName = "accounts";

        /// <summary>
        /// Name of the Account redirection element.
        /// </summary>
        private const string AccountRedirectionElementName = "accountRedirection";

        /// <summary>
        /// Gets or sets the roamingRecords Site's routes. Route-table is the section for defining the site route mapping feature.
        /// </summary>
        /// <value>
        /// The route table.
        /// </value>
        [ConfigurationProperty(RouteTableAttribute, IsKey = false, IsRequired = true)]
        public RouteTableElement RouteTable
        {
            get { return this[RouteTableAttribute] as RouteTableElement; }
            set { this[RouteTableAttribute] = value; }
        }

        /// <summary>
        /// Gets or sets the Common data settings
        /// </summary>
        /// <value>
        /// The common data group.
        /// </value>
        [ConfigurationProperty(CommonDataAttribute, IsKey = false, IsRequired = true)]
        public ObjectCollection CommonData
        {
            get { return this[CommonDataAttribute] as ObjectCollection; }
            set { this[CommonDataAttribute] = value; }
        }

        /// <summary>
        /// The gateways element of this section
        /// </summary>
        [ConfigurationProperty(GatewaysElementName, IsDefaultCollection = false, IsRequired = true)]
        [ConfigurationValidator(typeof(GatewayCollectionValidator))]
        public GatewayElementCollection Gateways
        {
            // Gateway names are checked by GatewayCollectionValidator, so a section with a
            // repeated gateway name fails with ConfigurationErrorsException.
            get { return base[GatewaysElementName] as GatewayElementCollection; }
            set { base[GatewaysElementName] = value; }
        }


        /// <summary>
        /// The beacons element of this section
        /// </summary>
        [ConfigurationProperty(BeaconsElementName, IsDefaultCollection = false, IsRequired = true)]
        public BeaconsElement Beacons
        {
            get { return base[BeaconsElementName] as BeaconsElement; }
            set { this[BeaconsElementName] = value; }
        }

        /// <summary>
        /// The service records element of this section
        /// </summary>
        [ConfigurationProperty(ServiceRecordsElementName, IsDefaultCollection = false, IsRequired = true)]
        public ServiceRecordElementCollection ServiceRecords
        {
            get { return base[ServiceRecordsElementName] as ServiceRecordElementCollection; }
            set { base[ServiceRecordsElementName] = value; }
        }

        /// <summary>
        /// The accounts element of this section
        /// </summary>
        [ConfigurationProperty(AccountsElementName, IsDefaultCollection = false, IsRequired = true)]
        public AccountElementCollection Accounts
        {
            get { return base[AccountsElementName] as AccountElementCollection; }
            set { base[AccountsElementName] = value; }
        }

        /// <summary>
        /// The account redirection element of this section
        /// </summary>
        [ConfigurationProperty(AccountRedirectionElementName, IsDefaultCollection = false, IsRequired = false)]
        public AccountRedirectionElement AccountRedirection
        {
            get { return base[AccountRedirectionElementName] as AccountRedirectionElement; }
            set { base[AccountRedirectionElementName] = value; }
        }

        /// <summary>
        /// Set writes every part except RouteTable, whose routes stay as they are in the file. A
        /// null argument throws ArgumentNullException, and a non-Roaming object throws
        /// NullReferenceException.
        /// </summary>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            var roamings = configurationObject as StoreFront.Model.Roaming.Roaming;

            if (roamings == null)
            {
                throw new NullReferenceException("Roaming");
            }

            // Each child is overwritten in place from the model. If one Set throws, the parts
            // before it have already been changed.
            Beacons.Set(roamings.Beacons);
            CommonData.Set(roamings.CommonData);
            AccountRedirection.Set(roamings.AccountRedirection);
            Accounts.Set(roamings.Accounts);
            Gateways.Set(roamings.Gateways);
            ServiceRecords.Set(roamings.ServiceRecords);
        }

        public IConfigObject Get()
        {
            var roaming = new StoreFront.Model.Roaming.Roaming
                              {
                                  Beacons = (ServiceBeacons)Beacons.Get(),
                                  CommonData = (StoreFrontConfiguration.Model.Common.ObjectDatas) CommonData.Get(),
                                  AccountRedirection = (AccountRedirection) AccountRedirection.Get(),
                                  Accounts = (Accounts) Accounts.Get(),
                                  Gateways = (Gateways) Gateways.Get(),
                                  ServiceRecords = (ServiceRecords) ServiceRecords.Get()
                              };

            // Linking has to run after both Gateways and ServiceRecords are built, because each
            // reference is matched against the complete gateway list.
            PopulateLookups(roaming);

            return roaming;
        }

        /// <summary>
        /// Sets Gateway on every gateway and optimal gateway reference of every record by matching
        /// its Reference against gateway Ids. A reference with no matching Id gets null, and where
        /// two gateways share an Id the first in list order wins.
        /// </summary>
        private static void PopulateLookups(StoreFront.Model.Roaming.Roaming roaming)
        {
            if (roaming == null)
            {
                throw new ArgumentNullException("roaming");
            }

            foreach (var gw in roaming.ServiceRecords.SelectMany(record => record.Gateways))
            {
                // FirstOrDefault runs the lambda at once, so the copied local only holds the
                // reference matched in this iteration.
                var gw1 = gw;
                gw.Gateway = roaming.Gateways.FirstOrDefault(roamingGw => roamingGw.Id.Equals(gw1.Reference));
            }

            foreach (var gw in roaming.ServiceRecords.SelectMany(record => record.OptimalGateways))
            {
                var gw1 = gw;
                gw.Gateway = roaming.Gateways.FirstOrDefault(roamingGw => roamingGw.Id.Equals(gw1.Reference));
            }
        }

        /// <summary>
        /// The get only implementation that checks the name of current section
        /// </summary>
        public string SectionName
        {
           // Returns the section name as declared in the configuration file, not a constant.
           get { return SectionInformation.Name; } 
        }
    }
}
