/*
 * One service URL entry. Its serviceUrl attribute is the collection key, and it is checked by a
 * URI validator that accepts the https scheme, rejects fragments and allows the value to be
 * missing.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Cloud.Authorization.Configuration
{
    public class ServiceUrlElement : ConfigurationElement
    {
        public const string ServiceUrlAttribute = "serviceUrl";

        [UriValidator(new[] {"https"}, AllowFragment = false, AllowMissing = true)]
        [ConfigurationProperty(ServiceUrlAttribute, IsRequired = true, IsKey = true, DefaultValue = "")]
        public string ServiceUrl
        {
            get { return this[ServiceUrlAttribute] as string; }
            set { this[ServiceUrlAttribute] = value; }
        }
    }
}
