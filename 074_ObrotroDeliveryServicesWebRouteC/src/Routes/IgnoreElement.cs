using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.Web.Route.Configuration
{
    [ConfigurationCollection(typeof(IgnoreElement))]
    public class IgnoreCollection : ConfigurationElementCollection<string, IgnoreElement>
    {
    }

    /// <summary>
    /// A URL pattern that routing leaves to the other handlers.
    /// </summary>
    public class IgnoreElement : ConfigurationElement
    {
        private const string UrlAttribute = "url";

        [ConfigurationProperty(UrlAttribute, IsKey = true, IsRequired = true)]
        public string Url
        {
            get { return (string)this[UrlAttribute]; }
            set { this[UrlAttribute] = value; }
        }
    }
}
