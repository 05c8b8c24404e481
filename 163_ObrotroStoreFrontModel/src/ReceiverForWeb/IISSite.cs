/*
 * Describes an IIS site by name and numeric id, together with its bindings and applications, and
 * makes a deep copy through Clone.
 */
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
    public class IISSite : IConfigObject
    {
        public string Name { get; set; }

        public long Id { get; set; }
        public Collection<WebSiteBinding> Binding { get; set; }
        public Collection<WebApplication> Applications { get; set; }

        public IISSite Clone()
        {
            var collectionWebBind = new Collection<WebSiteBinding>();
            // Bindings and applications are cloned one by one into new collections, so the copy
            // holds its own entries rather than sharing them.
            Binding.ForEach(binding => collectionWebBind.Add(binding.Clone()));

            var collectionApplications = new Collection<WebApplication>();
            Applications.ForEach(application => collectionApplications.Add(application.Clone()));

            var clone = new IISSite
                            {
                                Name = this.Name,
                                Id = this.Id,
                                Binding = collectionWebBind,
                                Applications = collectionApplications
                            };
            return clone;
        }

        public override string ToString()
        {
            // Returns an empty string instead of null when the site has no name, so display code
            // always gets text.
            return Name ?? "";
        }
    }
}
