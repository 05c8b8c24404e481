/*
 * Describes a discovery service by its store and authentication endpoints plus an XML service
 * record, which the constructor starts as an empty XmlDocument. Clone copies the endpoints and the
 * record.
 */
using System.Xml;

namespace Obrotro.StoreFront.Model.Store
{
    public class DiscoveryService : StoreFrontConfiguration.Interfaces.IConfigObject
    {
        public XmlDocument ServiceRecord { get; set; }
        public string StoreEndpoint { get; set; }
        public string AuthenticationEndpoint { get; set; }

        public DiscoveryService()
        {
            this.ServiceRecord = new XmlDocument();
        }

        public DiscoveryService Clone()
        {
            // CloneNode(true) copies the whole XML tree, so editing the clone's record leaves this
            // one untouched; a null record stays null.
            return new DiscoveryService()
                {
                    StoreEndpoint = this.StoreEndpoint,
                    AuthenticationEndpoint = this.AuthenticationEndpoint,
                    ServiceRecord = (this.ServiceRecord != null ? this.ServiceRecord.CloneNode(true) as XmlDocument : null)
                };
        }

        public override string ToString()
        {
            return string.Format("Store Endpoint:{0}, Auth Endpoint:{1}", StoreEndpoint, AuthenticationEndpoint);
        }
    }
}
