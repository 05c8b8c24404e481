/*
 * A client style sheet given by its source, and a collection of styles that copies each entry into
 * a new collection, keeping the order.
 */
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
    public class ClientStyle : IConfigObject
    {
        public string Source { get; set; }

        public ClientStyle Clone()
        {
            var clone = new ClientStyle
            {
                Source = this.Source
            };
            return clone;
        }

        public override string ToString()
        {
            // Returns "" instead of null when Source is unset, so callers that print or join
            // styles get no null.
            return Source ?? "";
        }
    }

    public class ClientStyles : Collection<ClientStyle>, IConfigObject
    {
        public ClientStyles Clone()
        {
            var clientScripts = new ClientStyles();
            Items.ForEach<ClientStyle>(itm => clientScripts.Add(itm.Clone()));
            return clientScripts;
        }
    }
}
