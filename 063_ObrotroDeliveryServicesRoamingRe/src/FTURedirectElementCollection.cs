/*
 * Holds the FTU redirect rules of an account redirection and converts them to and from an
 * FtuRedirects model. Set empties the collection and rebuilds it with one FTURedirectElement per
 * FtuRedirect. Get converts each entry back into a new FtuRedirects list.
 */
namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    using System;
    using System.Configuration;
    using System.Linq;
    using Obrotro.DeliveryServices.Configuration.Abstractions;
    using Obrotro.StoreFront.Model.Roaming;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    [System.Configuration.ConfigurationCollection(typeof (FTURedirectElement))]
    public sealed class FTURedirectElementCollection : ConfigurationElementCollection<string, FTURedirectElement>, IConfigManagement
    {
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            var redirects = configurationObject as FtuRedirects;
            if (redirects == null)
            {
                throw new NullReferenceException("FtuRedirects");
            }

            Clear();
            // A null item in the list makes FTURedirectElement.Set throw ArgumentNullException
            // after the earlier items were added.
            foreach (var redirect in redirects)
            {
                var element = new FTURedirectElement();
                element.Set(redirect);
                Add(element);
            }
        }

        public IConfigObject Get()
        {
            var redirects = new FtuRedirects();
            Entries().ToList().ForEach(ent => redirects.Add((FtuRedirect)ent.Get()));
            return redirects;
        }
    }
}
