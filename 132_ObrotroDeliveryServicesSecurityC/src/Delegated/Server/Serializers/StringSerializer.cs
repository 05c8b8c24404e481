/*
 * Returns the single string value of a directory property. It returns null when the property is
 * absent, is not a search result collection, or has more than one value.
 */
using System.DirectoryServices;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Server.Serializers
{
    public class StringSerializer : ISerializer
    {
        public string PropertyToString(object directoryProperty)
        {
            if (directoryProperty == null) { return null; }
            //single values are contained in ResultPropertyValueCollection's of 1
            var valueCollection = directoryProperty as ResultPropertyValueCollection;
            // A collection with zero or two values gives null rather than its first value.
            if (valueCollection == null || valueCollection.Count != 1) { return null; }
            var val = valueCollection[0] as string;
            return val;
        }
    }
}
