/*
 * Groups two required beacon collections, internal and external, under one element and maps them
 * to the ServiceBeacons model. Set and Get pass each half to BeaconElementCollection and cast the
 * results back to Beacons.
 */
using System;
using System.Configuration;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    public class BeaconsElement : ConfigurationElement, IConfigManagement
    {
        private const string InternalBeaconElementName = "internal";
        private const string ExternalBeaconElementName = "external";

        [ConfigurationProperty(InternalBeaconElementName, IsRequired = true)]
        public BeaconElementCollection Internal
        {
            get { return (BeaconElementCollection) base[InternalBeaconElementName]; }
            set { base[InternalBeaconElementName] = value; }
        }

        [ConfigurationProperty(ExternalBeaconElementName, IsRequired = true)]
        public BeaconElementCollection External
        {
            get { return (BeaconElementCollection) base[ExternalBeaconElementName]; }
            set { base[ExternalBeaconElementName] = value; }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
                throw new ArgumentNullException("configurationObject");
            var config = configurationObject as ServiceBeacons;
            if (config == null)
                throw new NullReferenceException("ServiceBeacons");

            // External is written before Internal. If Internal.Set then throws, for example on a
            // null config.Internal, the External collection has already been changed.
            External.Set(config.External);
            Internal.Set(config.Internal);
        }

        public IConfigObject Get()
        {
            // Get builds a new ServiceBeacons on every call, reading both collections fresh each
            // time.
            return new ServiceBeacons
                       {
                           External = (Beacons) External.Get(),
                           Internal = (Beacons) Internal.Get()
                       };
        }
    }
}
