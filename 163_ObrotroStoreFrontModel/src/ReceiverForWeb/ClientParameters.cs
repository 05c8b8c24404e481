/*
 * One name/value client parameter, and a collection of them that copies each entry into a new
 * collection.
 */
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
    public class ClientParameter : IConfigObject
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public ClientParameter Clone()
        {
            var clone = new ClientParameter
            {
                Name = this.Name,
                Value = this.Value
            };

            return clone;
        }
    }

    /// <summary>
    /// Clone returns a new collection of new objects, so editing a copied parameter leaves the
    /// source unchanged.
    /// </summary>
    public class ClientParameters : Collection<ClientParameter>, IConfigObject
    {
        public ClientParameters Clone()
        {
            var clientParams = new ClientParameters();
            Items.ForEach<ClientParameter>(itm => clientParams.Add(itm.Clone()));
            return clientParams;
        }
    }
}
