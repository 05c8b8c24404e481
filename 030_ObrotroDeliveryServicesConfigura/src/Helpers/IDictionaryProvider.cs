/*
 * Lets an object supply flat entries that DictionaryProviderHelper merges into a parent's
 * dictionary.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    public interface IDictionaryProvider
    {
        IDictionary<string, string> ToDictionary();
    }
}
