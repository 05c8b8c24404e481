/*
 * Lists the header names configured as "header" items, each keyed by its name, and returns them as
 * a list of strings.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Server
{
    public class ForwardedHeaderElement : ConfigurationElement
    {
        private const string HeaderNameAttribute = "name";

        /// <summary>
        /// The default "_" is one character long, so it meets the MinLength=1 rule on its own.
        /// </summary>
        [ConfigurationProperty(HeaderNameAttribute, IsRequired = true, IsKey = true, DefaultValue="_")]
        [StringValidator(MinLength=1)]
        public string Name
        {
            get { return (string)this[HeaderNameAttribute]; }
            set { this[HeaderNameAttribute] = value; }
        }  
    }

    [ConfigurationCollection(typeof(ForwardedHeaderElement), AddItemName = "header")]
    public class ForwardedHeadersCollection : ConfigurationElementCollection<string, ForwardedHeaderElement>
    {
        /// <summary>
        /// Names come back in collection order.
        /// </summary>
        public List<string> ToList()
        {
            return this.Cast<ForwardedHeaderElement>().Select(header => header.Name).ToList();
        }
    }
}
