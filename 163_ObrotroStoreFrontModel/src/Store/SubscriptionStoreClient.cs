/*
 * Pairs an enabled flag with a client endpoint. Clone and ToString both dereference
 * ClientEndpoint, which nothing here sets, so it must be assigned first.
 */
using Obrotro.StoreFront.Model.WindowsServices.Common;

namespace Obrotro.StoreFront.Model.Store
{
    public class SubscriptionStoreClient : StoreFrontConfiguration.Interfaces.IConfigObject
    {
        public bool Enabled { get; set; }
        public ClientEndpoint ClientEndpoint { get; set; }

        public SubscriptionStoreClient Clone()
        {
            return new SubscriptionStoreClient()
            {
                Enabled = this.Enabled,
                ClientEndpoint = this.ClientEndpoint.Clone()
            };
        }

        public override string ToString()
        {
            // A missing Uri prints as an empty string instead of failing.
            return string.Format("Enabled:{0},EndPoint:{1}", Enabled, ClientEndpoint.Uri != null ? ClientEndpoint.Uri.AbsoluteUri : string.Empty);
        }
    }
}
