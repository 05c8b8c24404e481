/*
 * Stores ordered farm references, each a farm element whose name attribute is its key and defaults
 * to "_" when it is not given.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    using System.Configuration;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using System.Collections.Generic;
    using System.Linq;

    public class FarmRefElement : ConfigurationElement
    {
        private const string FarmNameAttribute = "name";

        [ConfigurationProperty(FarmNameAttribute, IsKey = true, IsRequired = true, DefaultValue = "_")]
        [PathNameProperty]
        public string FarmName
        {
            get { return this[FarmNameAttribute] as string; }
            set { this[FarmNameAttribute] = value; }
        }
    }

    [ConfigurationCollection(typeof(FarmRefElement), AddItemName = "farm")]
    [OrderedCollection]
    public class FarmRefElementCollection : Obrotro.DeliveryServices.Configuration.Abstractions.ConfigurationElementCollection<string, FarmRefElement>
    {
        /// <summary>
        /// Unlike FarmsElement.FarmNames, this copies the names into a new List at call time, so
        /// the result does not change when the collection is edited later.
        /// </summary>
        public List<string> GetFarmNames()
        {
            return this.Entries().Select(entry => entry.FarmName).ToList();
        }
    }
}
