/*
 * Ordered collection of URL elements that returns its URLs either as a string array or as a list
 * of Uri objects.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Server
{
    [ConfigurationCollection(typeof(UrlElement))]
    [OrderedCollection]
    public class UrlCollection : ConfigurationElementCollection<string, UrlElement>, IDictionaryArrayProvider
    {
        /// <summary>
        /// Built on the first ToUriList call and reused after that, so later changes to the
        /// collection do not show up in it.
        /// </summary>
        private List<Uri> uriList = null;

        public string[] ToArray()
        {
            return this.Cast<UrlElement>().Select(element => element.Url).ToArray();
        }

        public List<Uri> ToUriList()
        {
            if (uriList == null)
            {
                // new Uri throws UriFormatException for an entry that is not an absolute URI, and
                // the cache then stays unset.
                uriList = this.Cast<UrlElement>().Select(element => new Uri(element.Url)).ToList();
            }
            return uriList;
        }
    }
}
