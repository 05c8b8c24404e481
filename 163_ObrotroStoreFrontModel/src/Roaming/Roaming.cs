using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFrontConfiguration.Model.Common;

namespace Obrotro.StoreFront.Model.Roaming
{
    public class Roaming : IConfigObject
    {
        public Gateways Gateways { get; set; }

        public ObjectDatas CommonData { get; set; }

        public ServiceBeacons Beacons { get; set; }

        public ServiceRecords ServiceRecords { get; set; }

        public Accounts Accounts { get; set; }

        public AccountRedirection AccountRedirection { get; set; }

        /// <summary>
        /// Every collection starts empty rather than null, so Clone and ToString can dereference
        /// them without checks.
        /// </summary>
        public Roaming()
        {
            CommonData = new ObjectDatas();
            Gateways = new Gateways();
            Beacons = new ServiceBeacons();
            ServiceRecords = new ServiceRecords();
            Accounts = new Accounts();
            AccountRedirection = new AccountRedirection();
        }

        /// <summary>
        /// A field set to null from outside would make Clone throw.
        /// </summary>
        public Roaming Clone()
        {
            var c = new Roaming
            {
                Gateways = Gateways.Clone(),
                Beacons = Beacons.Clone(),
                ServiceRecords = ServiceRecords.Clone(),
                CommonData = CommonData.Clone(),
                AccountRedirection = AccountRedirection.Clone(),
                Accounts = Accounts.Clone()
            };

            return c;
        }

        /// <summary>
        /// Beacons is formatted through its own ToString, while the other parts show only their
        /// counts.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Gateways:{0}, Data:{1}, Accounts:{2}, Records:{3}, Beacons:{4}",
                Gateways.Count, CommonData.Count, Accounts.Count, ServiceRecords.Count, Beacons);
        }
    }
}
