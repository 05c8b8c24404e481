using System;
using System.Collections.Specialized;
using System.Linq;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects
{
    public static class NameValueCollectionExtensions
    {
        /// <summary>
        /// Treats duplicate keys with different casings as parsed to the NameValueCollection as being stored in the same key
        /// (combining their values with a comma separator)
        /// </summary>
        /// <param name="collection">Collection to search</param>
        /// <param name="keyToFind">Key to look for, this is case insensitive</param>
        /// <returns>Comma separated set of values if the key is found, an empty string if not</returns>
        public static string GetCaseInsensitive(this NameValueCollection collection, string keyToFind)
        {
            if (keyToFind == null)
            {
                throw new ArgumentNullException(nameof(keyToFind));
            }

            if (collection == null)
            {
                throw new ArgumentNullException(nameof(collection));
            }

            // AllKeys can contain a null key, which never matches because keyToFind is non-null.
            // Example: keys "Id"="1" and "ID"="2" searched with "id" give "1,2"; no match gives an
            // empty string.
            var filteredKeys = collection.AllKeys.Where(key => keyToFind.Equals(key, StringComparison.InvariantCultureIgnoreCase));

            // Get already comma-joins several values under one key, so the result is a flat
            // comma-separated list.
            return string.Join(",", filteredKeys.Select(foundKey => collection.Get(foundKey)).ToArray());
        }
    }
}
