using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Configuration
{
    /// <summary>
    /// Collection of required property names, keyed by the name itself.
    /// </summary>
    [ConfigurationCollection(typeof(RequiredPropertyElement))]
    public class RequiredPropertyCollection : ConfigurationElementCollection<string, RequiredPropertyElement>
    {
        /// <summary>
        /// Order follows the configuration file.
        /// </summary>
        public string[] ToArray()
        {
            // fetch all the key fields of the elements in the collection and
            // put them into an array for correct deserialization
            return this.Cast<RequiredPropertyElement>().Select(requiredPropertyElement => requiredPropertyElement.RequiredProperty).ToArray();
        }
    }
}
