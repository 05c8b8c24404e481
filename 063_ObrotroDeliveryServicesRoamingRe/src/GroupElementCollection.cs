/*
 * Declares the ordered, string-keyed collection of GroupElement entries that appear as "group"
 * items in configuration; it adds no members of its own.
 */
namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    using System.Configuration;
    using Obrotro.DeliveryServices.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Configuration.Helpers;

    [ConfigurationCollection(typeof(GroupElement), AddItemName = GroupElementName)]
    [OrderedCollection]
    public class GroupElementCollection : ConfigurationElementCollection<string, GroupElement>
    {
        private const string GroupElementName = "group";
    }
}
