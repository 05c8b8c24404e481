/*
 * Holds a client proxy's type, address and proxied address as strings; Clone builds a new instance
 * that carries all three values over unchanged.
 */
namespace Obrotro.StoreFront.Model.Store
{
    public class ClientProxy : StoreFrontConfiguration.Interfaces.IConfigObject
    {
        public string Type { get; set; }
        public string Address { get; set; }
        public string ProxiedAddress { get; set; }

        public ClientProxy Clone()
        {
            return new ClientProxy()
            {
                Address = this.Address,
                ProxiedAddress = this.ProxiedAddress,
                Type = this.Type
            };
        }
    }
}
