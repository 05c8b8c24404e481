/*
 * Keeps a list of farm names in configuration, one farm child per name, with the name as its
 * required key attribute. FarmsElement exposes the list through FarmNames: reading projects the
 * entries lazily, and writing clears the collection and adds one FarmElement per name in order, so
 * assignment replaces the list rather than merging into it.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    using System.Configuration;
    using System.Linq;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.CoreUtilities;

    public class FarmElement : ConfigurationElement
    {
        private const string FarmNameAttribute = "name";

        [ConfigurationProperty(FarmNameAttribute, IsRequired = true, IsKey = true)]
        public string FarmName
        {
            get { return this[FarmNameAttribute] as string; }
            set { this[FarmNameAttribute] = value; }
        }
    }

    [ConfigurationCollection(typeof(FarmElement), AddItemName = "farm")]
    public class FarmsElement : Obrotro.DeliveryServices.Configuration.Abstractions.ConfigurationElementCollection<string, FarmElement>
    {
        public FarmsElement()
        {
        }

        /// <summary>
        /// Example: new FarmsElement("A", "B") goes through the FarmNames setter and ends up with
        /// two entries, A then B.
        /// </summary>
        public FarmsElement(params string[] farmNames)
        {
            this.FarmNames = farmNames;
        }

        public System.Collections.Generic.IEnumerable<string> FarmNames
        {
            get
            {
                // The result is deferred, so it shows the entries as they are when it is
                // enumerated, not when it was obtained.
                return this.Entries().Select(entry => entry.FarmName);
            }

            set
            {
                base.Clear();
                // A null value leaves the collection empty instead of throwing.
                if (value != null)
                {
                    value.ForEach(
                        farmName =>
                        {
                            var farmElt = new FarmElement();
                            farmElt.FarmName = farmName;
                            this.Add(farmElt);
                        });
                }
            }
        }
    }
}
