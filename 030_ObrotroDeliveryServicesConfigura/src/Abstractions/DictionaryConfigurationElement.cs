/*
 * Gives a configuration element a flat string-to-string view of its own attributed properties by
 * passing itself to DictionaryProviderHelper, so the element can be merged into a parent's
 * dictionary.
 */
using System.Collections.Generic;
using System.Configuration;

using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Configuration.Abstractions
{
    public abstract class DictionaryConfigurationElement : ConfigurationElement, IDictionaryProvider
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
