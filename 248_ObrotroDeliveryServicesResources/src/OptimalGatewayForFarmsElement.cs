/*
 * Links one optimal gateway to the farms and zones it serves and converts that link to and from
 * the store model OptimalGatewayForFarms. Farm names and zone uids live in FarmsElement and
 * ZonesElement children and the direct-access flag in an attribute. The gateway details sit in a
 * GatewayElement that works on the same model object: Set passes the whole model to it, and Get
 * starts from the object it returns and adds this element's own fields.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    public class OptimalGatewayForFarmsElement : ConfigurationElement, IConfigManagement
    {
        private const string FarmsPropertyName = "farms";
        private const string ZonesPropertyName = "zones";
        private const string OptimalGatewayPropertyName = "optimalGateway";
        private const string EnabledOnDirectAccessAttribute = "enabledOnDirectAccess";

        [ConfigurationProperty(FarmsPropertyName, IsRequired = false, IsDefaultCollection = false, IsKey = false)]
        public FarmsElement Farms
        {
            get { return base[FarmsPropertyName] as FarmsElement; }
            set { base[FarmsPropertyName] = value; }
        }

        [ConfigurationProperty(ZonesPropertyName, IsRequired = false, IsDefaultCollection = false, IsKey = false)]
        public ZonesElement Zones
        {
            get { return base[ZonesPropertyName] as ZonesElement; }
            set { base[ZonesPropertyName] = value; }
        }

        [ConfigurationProperty(OptimalGatewayPropertyName, IsRequired = false, IsKey = false, DefaultValue = null)]
        public GatewayElement OptimalGateway
        {
            get { return base[OptimalGatewayPropertyName] as GatewayElement; }
            set { base[OptimalGatewayPropertyName] = value; }
        }

        [ConfigurationProperty(EnabledOnDirectAccessAttribute, IsRequired = false, DefaultValue = false)]
        public bool EnabledOnDirectAccess
        {
            get { return (bool)base[EnabledOnDirectAccessAttribute]; }
            set { base[EnabledOnDirectAccessAttribute] = value; }
        }

        /// <summary>
        /// Accepts only an OptimalGatewayForFarms; null or another type throws before anything
        /// changes.
        /// </summary>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            OptimalGatewayForFarms obj = configurationObject as OptimalGatewayForFarms;

            if (obj == null)
            {
                throw new NullReferenceException("OptimalGatewayForFarms");
            }

            // Missing lists count as empty, and at least one farm or zone is needed: no farms and
            // one zone gives 0 + 1 = 1 and passes, while neither makes the check throw naming
            // "farms" before any property is written, so the element keeps its old values.
            List<string> farmNames = obj.Farms ?? new List<string>();
            List<string> zoneNames = obj.Zones ?? new List<string>();
            if (farmNames.Count + zoneNames.Count == 0) throw new ArgumentOutOfRangeException(FarmsPropertyName);

            Farms.FarmNames = farmNames;
            Zones.ZoneUids = zoneNames;
            EnabledOnDirectAccess = obj.EnabledOnDirectAccess;

            // Gateway details are copied only when the model allows launching through a gateway;
            // otherwise OptimalGateway keeps whatever it held before.
            if (!obj.NeverLaunchThroughGateway) OptimalGateway.Set(obj);
        }

        public IConfigObject Get()
        {
            // The gateway element creates the model object, so the cast relies on its Get
            // returning an OptimalGatewayForFarms; farms and zones are then appended in stored
            // order.
            OptimalGatewayForFarms t = (OptimalGatewayForFarms)OptimalGateway.Get();
            t.EnabledOnDirectAccess = EnabledOnDirectAccess;
            t.Farms.AddRange(Farms.FarmNames);
            t.Zones.AddRange(Zones.ZoneUids);
            return t;
        }
    }
}
