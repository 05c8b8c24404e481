/*
 * Maps a configuration element with optional sid and name attributes onto string properties, which
 * are read and written through the ConfigurationElement indexer.
 */
using System.Configuration;
using System.Security.Principal;
using Obrotro.DeliveryServices.Configuration;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    public class GroupElement : ConfigurationElement
    {
        private const string NameAttributeName = "name";
        private const string SidAttributeName = "sid";

        /// <summary>
        /// Sid is marked as the key, and when the attribute is omitted the getter returns the
        /// underscore default rather than null.
        /// </summary>
        [ConfigurationProperty(SidAttributeName, IsKey = true, IsRequired = false, DefaultValue = "_")]
        public string Sid
        {
            get { return (string) this[SidAttributeName]; }
            set { this[SidAttributeName] = value; }
        }

        [ConfigurationProperty(NameAttributeName, IsKey = false, IsRequired = false, DefaultValue = "_")]
        public string Name
        {
            get { return (string) this[NameAttributeName]; }
            set { this[NameAttributeName] = value; }
        }
    }
}
