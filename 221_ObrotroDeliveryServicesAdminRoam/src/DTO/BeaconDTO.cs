/*
 * Holds a beacon's ID and Address. The parameterless constructor gives each new beacon a fresh
 * GUID string as its ID, and ToString returns the Address, so lists of beacons display their
 * addresses.
 */
using System;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.DTO
{
    public class BeaconDTO
    {
        public string ID
        {
            get;
            set;
        }
        public string Address
        {
            get;
            set;
        }

        public BeaconDTO()            
        {
            ID = Guid.NewGuid().ToString();            
        }

        public BeaconDTO(string ID, string Address)
        {
            this.ID = ID;
            this.Address = Address;
        }

        public override string ToString()
        {
            return Address;
        }

    }
}
