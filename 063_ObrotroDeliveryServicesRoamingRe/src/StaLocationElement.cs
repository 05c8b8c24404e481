/*
 * Describes one Sta location: a required http or https path marked as the key, an optional
 * authority id, and a validation switch with its secret. The switch is kept in configuration as
 * the text on or off. StaValidationEnabledBool converts between that text and a bool through the
 * two private helpers.
 */
namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    using System;
    using System.Configuration;
    using Obrotro.DeliveryServices.Configuration.Helpers;

    public class StaLocationElement : ConfigurationElement
    {
        private const string PathAttributeName = "path";
        private const string AuthorityIdAttributeName = "authorityId";
        private const string UriSchemeHttp = "http";
        private const string UriSchemeHttps = "https";

        private const string StaValidationEnabledAttribute = "staValidationEnabled";
        private const string StaValidationSecretAttribute = "staValidationSecret";
        private const string ON_VALUE = "on";
        private const string OFF_VALUE = "off";

        /// <summary>
        /// Unlike the other URL attributes in this namespace, AllowMissing is not set here, and the
        /// default is a local http address rather than an empty string.
        /// </summary>
        [ConfigurationProperty(PathAttributeName, IsKey = true, IsRequired = true, DefaultValue = "http://localhost")]
        [UriValidator(new string[] { UriSchemeHttp, UriSchemeHttps }, AllowQuery = false, AllowFragment = false)]
        public string Path
        {
            get { return (string)this[PathAttributeName]; }

            set { this[PathAttributeName] = value; }
        }

        [ConfigurationProperty(AuthorityIdAttributeName, IsKey = false, IsRequired = false)]
        public string AuthorityId
        {
            get { return (string)this[AuthorityIdAttributeName]; }

            set { this[AuthorityIdAttributeName] = value; }
        }

        [ConfigurationProperty(StaValidationEnabledAttribute, IsRequired = false, IsKey = false, DefaultValue = OFF_VALUE)]
        public string StaValidationEnabled
        {
            get { return this[StaValidationEnabledAttribute] as string; }

            set { this[StaValidationEnabledAttribute] = value; }
        }

        /// <summary>
        /// Reading maps only on, in any letter case, to true. Off, empty, null, or any other text
        /// such as true or yes, reads as false. Writing stores exactly on or off, so a stored ON
        /// that is read and written back becomes on.
        /// </summary>
        public bool StaValidationEnabledBool
        {
            get
            {
                return this.GetBoolValue(StaValidationEnabled);
            }

            set
            {
                StaValidationEnabled = GetStringValue(value);
            }
        }


        [ConfigurationProperty(StaValidationSecretAttribute, IsRequired = false, IsKey = false, DefaultValue = "")]
        public string StaValidationSecret
        {
            get { return this[StaValidationSecretAttribute] as string; }

            set { this[StaValidationSecretAttribute] = value; }
        }

        private bool GetBoolValue(string elementValue)
        {
            return !String.IsNullOrEmpty(elementValue)
                   && ON_VALUE.Equals(elementValue, StringComparison.OrdinalIgnoreCase);
        }

        private string GetStringValue(bool elementValue)
        {
            return elementValue ? ON_VALUE : OFF_VALUE;
        }
    }
}
