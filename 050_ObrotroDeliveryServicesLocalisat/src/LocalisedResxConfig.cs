using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Localisation
{
    /// <summary>
    /// A confiuration element for a ResXFileResourceManager
    /// </summary>
    public class LocalisedResxConfig : ConfigurationElement
    {
        public const string PrefixAttributeName = "prefix";
        public const string ResourcePathAttributeName = "resourcePath";

        /// <summary>
        /// A string to prefix any key that lookups for keys in this resource manager should match
        /// </summary>
        [ConfigurationProperty(PrefixAttributeName, DefaultValue = "_", IsRequired = true, IsKey = true)]
        [PathNameProperty] 
        public string Prefix
        {
            // This value is the element key. It must not contain ':', because lookups split the
            // requested key on the first ':' to find the prefix.
            get { return this[PrefixAttributeName] as string; }
            set { this[PrefixAttributeName] = value; }
        }

        /// <summary>
        /// A path to a resource file.
        /// </summary>
        [ConfigurationProperty(ResourcePathAttributeName, IsRequired = true)]
        public string ResourcePath
        {
            // Relative to the configuration file's folder. The last segment is the resource base
            // name without ".resx", not a file name.
            get { return this[ResourcePathAttributeName] as string; }
            set { this[ResourcePathAttributeName] = value; }
        }
    }
}
