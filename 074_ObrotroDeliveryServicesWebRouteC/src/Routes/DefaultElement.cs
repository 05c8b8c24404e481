using System.Configuration;
using System.Web.Routing;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.Web.Route.Configuration
{
    /// <summary>
    /// Route parameters with their values, for a route's defaults and its constraints.
    /// </summary>
    [ConfigurationCollection(typeof(DefaultElement))]
    public class DefaultCollection : ConfigurationElementCollection<string, DefaultElement>
    {
        public RouteValueDictionary GetValues()
        {
            var values = new RouteValueDictionary();
            foreach (DefaultElement element in Entries())
            {
                values[element.Param] = element.Value;
            }
            return values;
        }
    }

    public class DefaultElement : ConfigurationElement
    {
        private const string ParamAttribute = "param";
        private const string ValueAttribute = "value";

        [ConfigurationProperty(ParamAttribute, IsKey = true, IsRequired = true)]
        public string Param
        {
            get { return (string)this[ParamAttribute]; }
            set { this[ParamAttribute] = value; }
        }

        [ConfigurationProperty(ValueAttribute)]
        public string Value
        {
            get { return (string)this[ValueAttribute]; }
            set { this[ValueAttribute] = value; }
        }
    }
}
