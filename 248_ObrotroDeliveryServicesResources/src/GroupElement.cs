namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;
    using Obrotro.DeliveryServices.Configuration.Helpers;

    /// <summary>
    /// A user group of a user farm mapping, by name and SID. The all-users group has the SID "everyone".
    /// </summary>
    public class GroupElement : ConfigurationElement
    {
        private const string NameAttribute = "name";
        private const string SidAttribute = "sid";
        private const string EveryoneSid = "everyone";

        [ConfigurationProperty(NameAttribute, IsKey = true, IsRequired = true)]
        public string Name
        {
            get { return (string)this[NameAttribute]; }
            set { this[NameAttribute] = value; }
        }

        [ConfigurationProperty(SidAttribute, IsRequired = false)]
        public string Sid
        {
            get { return (string)this[SidAttribute]; }
            set { this[SidAttribute] = value; }
        }

        public bool IsEveryone()
        {
            return Sid == EveryoneSid;
        }
    }

    [ConfigurationCollection(typeof(GroupElement), AddItemName = "group")]
    [OrderedCollection]
    public class GroupElementCollection : Obrotro.DeliveryServices.Configuration.Abstractions.ConfigurationElementCollection<string, GroupElement>
    {
        public IEnumerable<string> GetSids()
        {
            return this.Entries().Select(entry => entry.Sid);
        }
    }
}
