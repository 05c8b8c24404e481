/*
 * Holds one named trust setting from the configuration file: a Name key paired with a TrustValue.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    public class TrustSettingElement : ConfigurationElement
    {
        private const string NameElementName = "name";

        private const string ValueElementName = "value";

        [ConfigurationProperty(NameElementName, IsKey = true, IsRequired = true, DefaultValue = "_")]
        public string Name
        {
            get
            {
                return base[NameElementName] as string;
            }
            set
            {
                base[NameElementName] = value;
            }
        }

        /// <summary>
        /// The validator accepts only members of TrustValue, and a missing value becomes
        /// TrustValue.No.
        /// </summary>
        [ConfigurationProperty(ValueElementName, IsKey = false, IsRequired = true, DefaultValue = TrustValue.No)]
        [EnumValidator(typeof(TrustValue))]
        public TrustValue Value
        {
            get
            {
                return (TrustValue)base[ValueElementName];
            }
            set
            {
                base[ValueElementName] = value;
            }
        }
    }
}
