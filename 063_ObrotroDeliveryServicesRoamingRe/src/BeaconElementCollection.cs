/*
 * Holds the list of beacon child elements and converts it to and from the Beacons model
 * collection, passing each item to BeaconElement.Set or BeaconElement.Get.
 */
using System;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    [ConfigurationCollection(typeof (BeaconElement), AddItemName = BeaconElementName)]
    public class BeaconElementCollection : ConfigurationElementCollection<string, BeaconElement>, IConfigManagement
    {
        private const string BeaconElementName = "beacon";

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
                throw new ArgumentNullException("configurationObject");
            var beacons = configurationObject as Beacons;
            if (beacons == null)
                throw new NullReferenceException("Beacons");

            //remove all before adding
            Clear();

            // Each beacon gets a new element filled through BeaconElement.Set, so a null or
            // non-Beacon entry throws and ends the loop, keeping only the entries added before it.
            foreach (var beacon in beacons)
            {
                var beaconElem = new BeaconElement();
                beaconElem.Set(beacon);
                Add(beaconElem);
            }
        }

        public IConfigObject Get()
        {
            var bcs = new Beacons();
            // Each element's Get result is cast back to Beacon before it is added.
            Entries().ToList().ForEach(beac => bcs.Add((Beacon) beac.Get()));
            return bcs;
        }


    }

}
