namespace Obrotro.DeliveryServices.Admin.Stores.Model
{
    /// <summary>
    /// One choice of the internal beacon list: its caption and the beacon kind it stands for.
    /// </summary>
    public class InternalBeaconType
    {
        public string Caption { get; set; }

        public InternalBeacon Type { get; set; }

        public override string ToString()
        {
            return Caption;
        }
    }
}
