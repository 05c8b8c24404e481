/*
 * Groups client and server address maps with two gateway flags; the constructor gives each map an
 * empty instance, so Clone can call Clone on both.
 */
namespace Obrotro.StoreFront.Model.Store
{
    public class RoutingPolicy : StoreFrontConfiguration.Interfaces.IConfigObject
    {
        public ClientAddressMap ClientAddressMap { get; set; }
        public ServerAddressMap ServerAddressMap { get; set; }
        public bool AllowDynamicGateways { get; set; }
        public bool AlternateAddress { get; set; }

        public RoutingPolicy()
        {
            this.ClientAddressMap = new ClientAddressMap();
            this.ServerAddressMap = new ServerAddressMap();
        }

        public RoutingPolicy Clone()
        {
            // Both maps are cloned rather than shared, so changes to the copy's maps do not reach
            // the original.
            return new RoutingPolicy()
            {
                ClientAddressMap = this.ClientAddressMap.Clone(),
                ServerAddressMap = this.ServerAddressMap.Clone(),
                AllowDynamicGateways = this.AllowDynamicGateways,
                AlternateAddress = this.AlternateAddress
            };
        }

    }
}
