/*
 * Holds one optional path attribute, marked as the key, that defaults to an empty string. It is
 * given to the URI validator with the http and https schemes and AllowMissing set, and it has no
 * model conversion.
 */
namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    using System.Configuration;
    using Obrotro.DeliveryServices.Configuration.Helpers;

    public class OptionalLocationElement : ConfigurationElement
    {
        private const string PathAttributeName = "path";
        private const string UriSchemeHttp = "http";
        private const string UriSchemeHttps = "https";

        [ConfigurationProperty(PathAttributeName, IsKey = true, IsRequired = false, DefaultValue = "")]
        [UriValidator(new string[] { UriSchemeHttp, UriSchemeHttps }, AllowQuery = false, AllowFragment = false, AllowMissing = true)]
        public string Path
        {
            get { return (string)this[PathAttributeName]; }

            set { this[PathAttributeName] = value; }
        }
    }
}
