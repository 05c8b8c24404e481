/*
 * Gives a typed collection the same flat string view; the helper reflects over the collection
 * object's own public properties, not over the elements it contains.
 */
using System.Collections.Generic;
using System.Configuration;

using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Configuration.Abstractions
{
    public abstract class DictionaryConfigurationElementCollection<TKey, TElement> : ConfigurationElementCollection<TKey, TElement>, IDictionaryProvider
        where TElement : ConfigurationElement, new()
    {
        #region IDictionaryProvider Members

        public IDictionary<string, string> ToDictionary()
        {
            var dictionary = DictionaryProviderHelper.GetDictionary(this);
            return dictionary;
        }

        #endregion
    }
}
