/*
 * List of beacons whose Clone builds a new list holding each beacon's own Clone result, keeping
 * the order.
 */
using System.Collections.Generic;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Roaming
{
    public class Beacons : List<Beacon>, IConfigObject
    {
        public Beacons Clone()
        {
            var clonedBeacon = new Beacons();
            ForEach((beac) => { clonedBeacon.Add(beac.Clone()); });
            
            return clonedBeacon;
        }
    }
}
