/*
 * Maps one beacon between a configuration element and the Beacon model object. A key id attribute
 * and a required nested location element hold the values. Set copies a Beacon's Id and Path into
 * the element, and Get builds a new Beacon from them, so id and path round-trip.
 */
using System;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    public class BeaconElement : ConfigurationElement, IConfigManagement
    {
        private const string IDAttributeName = "id";
        private const string LocationElementName = "location";

        [ConfigurationProperty(IDAttributeName, IsKey = true, IsRequired = true, DefaultValue = "1")]
        [PathNameProperty]
        public string ID
        {
            get { return (string) base[IDAttributeName]; }
            set { base[IDAttributeName] = value; }
        }

        [ConfigurationProperty(LocationElementName, IsRequired = true)]
        public LocationElement Location
        {
            get { return (LocationElement) base[LocationElementName]; }
            set { base[LocationElementName] = value; }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
                throw new ArgumentNullException("configurationObject");
            // A non-null object of another type makes the cast yield null, which is reported as a
            // NullReferenceException rather than an invalid cast.
            var beacon = configurationObject as Beacon;
            if (beacon == null)
                throw new NullReferenceException("Beacon");
            ID = beacon.Id;
            // The path is written into the existing Location child element instead of replacing
            // that element.
            Location.Path = beacon.Path;
        }

        public IConfigObject Get()
        {
            return new Beacon(ID) {Path = Location.Path};
        }
    }
}
