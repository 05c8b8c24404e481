/*
 * A client script given by its source, and a collection of scripts whose Clone builds a new script
 * for each entry, keeping the order.
 */
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
    public class ClientScript : IConfigObject
    {
        public string Source { get; set; }

        public ClientScript Clone()
        {
            var clone = new ClientScript
            {
                Source = Source
            };
            return clone;
        }

        public override string ToString()
        {
            // Returns "" rather than null when no source is set, so callers that format the value
            // never get null.
            return Source ?? "";
        }
    }

    public class ClientScripts : Collection<ClientScript>, IConfigObject
    {
        public ClientScripts Clone()
        {
            var clientScripts = new ClientScripts();
            Items.ForEach(itm => clientScripts.Add(itm.Clone()));
            return clientScripts;
        }
    }
}
