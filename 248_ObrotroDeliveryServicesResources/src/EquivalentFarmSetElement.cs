/*
 * Maps equivalent farm sets between configuration and the store model: each
 * EquivalentFarmSetElement converts one EquivalentFarmSet, and EquivalentFarmSetElementCollection
 * converts a whole EquivalentFarmSets list. An element holds a name, an optional aggregation
 * group, a load-balance mode, an identical flag and two ordered lists of farm references, primary
 * and backup, each kept in a FarmRefElementCollection. Set on the collection clears it and builds
 * one element per model set through the element's own Set. Get walks the entries back into model
 * objects in entry order.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    using System;
    using System.Configuration;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFrontConfiguration.Interfaces;
    using System.Linq;

    public class EquivalentFarmSetElement : ConfigurationElement, IConfigManagement
    {
        private const string NameAttribute = "name";
        private const string PrimaryFarmRefsElementName = "primaryFarmRefs";
        private const string BackupFarmRefsElementName = "backupFarmRefs";
        private const string AggregationGroupAttribute = "aggregationGroup";
        private const string LoadBalanceModeAttribute = "loadBalanceMode";
        private const string IdenticalFarmsAttribute = "identical";

        [ConfigurationProperty(NameAttribute, IsKey = true, IsRequired = true, DefaultValue = "_")]
        [PathNameProperty]
        public string Name
        {
            get { return (String)this[NameAttribute]; }
            set { this[NameAttribute]= value; }
        }

        [ConfigurationProperty(LoadBalanceModeAttribute, IsRequired = true, DefaultValue = "Failover")]
        public LoadBalanceMode LoadBalanceMode
        {
            get { return (LoadBalanceMode)this[LoadBalanceModeAttribute]; }
            set { this[LoadBalanceModeAttribute] = value; }
        }
        [ConfigurationProperty(IdenticalFarmsAttribute, IsRequired = true, DefaultValue = true)]
        public bool Identical
        {
            get { return (bool)this[IdenticalFarmsAttribute]; }
            set { this[IdenticalFarmsAttribute] = value; }
        }
        [ConfigurationProperty(AggregationGroupAttribute, IsRequired = false)]
        public string AggregationGroup
        {
            get { return (string)this[AggregationGroupAttribute]; }
            set { this[AggregationGroupAttribute] = value; }
        }

        [ConfigurationProperty(PrimaryFarmRefsElementName, IsDefaultCollection = false)]
        public FarmRefElementCollection PrimaryFarmRefsElement
        {
            get { return this[PrimaryFarmRefsElementName] as FarmRefElementCollection; }
            set { this[PrimaryFarmRefsElementName] = value; }
        }

        [ConfigurationProperty(BackupFarmRefsElementName, IsDefaultCollection = false)]
        public FarmRefElementCollection BackupFarmRefsElement
        {
            get { return this[BackupFarmRefsElementName] as FarmRefElementCollection; }
            set { this[BackupFarmRefsElementName] = value; }
        }

        /// <summary>
        /// Overwrites every property from an EquivalentFarmSet; null or any other IConfigObject
        /// type throws before a property is changed.
        /// </summary>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            EquivalentFarmSet obj = configurationObject as EquivalentFarmSet;

            if (obj == null)
            {
                throw new NullReferenceException("EquivalentFarmSet");
            }
            Name = obj.Name;
            AggregationGroup = obj.AggregationGroupName;
            // The two LoadBalanceMode enums are bridged by member name: the model value becomes
            // its name and is parsed case-sensitively, so Failover becomes "Failover" and back
            // again; a name the target enum lacks makes Enum.Parse throw, after Name and
            // AggregationGroup have already been written.
            LoadBalanceMode = (LoadBalanceMode)(Enum.Parse(typeof(LoadBalanceMode), obj.LoadBalanceMode.ToString(), false));
            Identical = obj.FarmsAreIdentical;
            // Each farm list is cleared before it is refilled, so the element ends up holding
            // exactly the model's farms in the model's order instead of adding to what was there.
            PrimaryFarmRefsElement.Clear();
            obj.PrimaryFarms.ForEach(frm => PrimaryFarmRefsElement.Add(new FarmRefElement() { FarmName = frm}));
            BackupFarmRefsElement.Clear();
            obj.BackupFarms.ForEach(frm => BackupFarmRefsElement.Add(new FarmRefElement() { FarmName = frm}));

        }

        /// <summary>
        /// Builds a new EquivalentFarmSet from the current values; the mode goes back through the
        /// same name-based parse, so an unknown name fails here too.
        /// </summary>
        public IConfigObject Get()
        {
            var config = new EquivalentFarmSet
            {
                Name = Name,
                AggregationGroupName = AggregationGroup,
                FarmsAreIdentical = Identical,
                LoadBalanceMode = (Obrotro.StoreFront.Model.Store.LoadBalanceMode) Enum.Parse(typeof (Obrotro.StoreFront.Model.Store.LoadBalanceMode), LoadBalanceMode.ToString(), false)
            };
            // GetFarmNames returns new lists in stored order, which are appended to the model's
            // own farm lists.
            config.PrimaryFarms.AddRange(PrimaryFarmRefsElement.GetFarmNames());
            config.BackupFarms.AddRange(BackupFarmRefsElement.GetFarmNames());
            return config;
        }
    }

    [ConfigurationCollection(typeof(EquivalentFarmSetElement), AddItemName = "equivalentFarmSet")]
    [OrderedCollection]
    public class EquivalentFarmSetElementCollection : Obrotro.DeliveryServices.Configuration.Abstractions.ConfigurationElementCollection<string, EquivalentFarmSetElement>, IConfigManagement
    {
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            EquivalentFarmSets obj = configurationObject as EquivalentFarmSets;

            if (obj == null)
            {
                throw new NullReferenceException("EquivalentFarmSets");
            }
            // Clearing first makes Set a full replacement: sets absent from the model are dropped,
            // and the order follows the model's enumeration.
            this.Clear();
            foreach (var farmSet in obj)
            {
                var efs = new EquivalentFarmSetElement();
                // The element is filled before it is added, so its Name, the collection key, is in
                // place when Add runs.
                efs.Set(farmSet);
                this.Add(efs);
            }
        }

        public IConfigObject Get()
        {
            var result = new EquivalentFarmSets();
            // Entries are listed with ToList and each is converted by its own Get; the cast holds
            // because EquivalentFarmSetElement.Get returns an EquivalentFarmSet.
            this.Entries().ToList().ForEach(ent => result.Add((EquivalentFarmSet)ent.Get()));
            return result;
        }
    }
}
