namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    using System.Configuration;
    using Obrotro.DeliveryServices.Configuration.Helpers;

    /// <summary>
    /// Element for references by other objects
    /// </summary>
    public class RefElement : ConfigurationElement
    {
        /// <summary>
        /// refId is required and is the key, so an element without it fails to load. The "1"
        /// default never replaces a missing attribute.
        /// </summary>
        private const string RefIdAttributeName = "refId";

        /// <summary>
        /// The identifier of the referenced object
        /// </summary>
        [ConfigurationProperty(RefIdAttributeName, IsRequired = true, IsKey = true, DefaultValue = "1")]
        [PathNameProperty]
        public string RefId
        {
            get { return this[RefIdAttributeName] as string; }
            set { this[RefIdAttributeName] = value; }
        }
    }
}
