/*
 * Holds a list of IIS sites. Clone fills a new collection with a clone of each site, so no site
 * objects are shared.
 */
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
    public class IISSites : Collection<IISSite>, IConfigObject
    {
        public IISSites Clone()
        {
            var cloneSites = new IISSites();

            Items.ForEach(iisSite => cloneSites.Add(iisSite.Clone()));

            return cloneSites;
        }
    }
}
