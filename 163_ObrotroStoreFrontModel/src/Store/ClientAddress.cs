/*
 * Holds a client address as a type string and an address string; Clone returns a new instance
 * carrying both values.
 */
namespace Obrotro.StoreFront.Model.Store
{
    public class ClientAddress : StoreFrontConfiguration.Interfaces.IConfigObject
    {
        public string Type { get; set; }
        public string Address { get; set; }

        public ClientAddress Clone()
        {
            return new ClientAddress()
            {
                Address = this.Address,
                Type = this.Type
            };
        }
    }
}
