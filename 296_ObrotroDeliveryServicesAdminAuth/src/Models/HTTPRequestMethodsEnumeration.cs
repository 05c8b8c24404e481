/*
 * Supplies the HTTP request methods post and redirect to the EnumCollection base, each paired with
 * its localized display text. The table builder is passed to the base constructor as a delegate.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Utils.Enum;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Properties;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Models
{
    public class HTTPRequestMethodsEnumeration : EnumCollection<HttpRequestMethods>
    {
        public HTTPRequestMethodsEnumeration()
            : base(GetResourceLookupTable)
        {
        }

        /// <summary>
        /// Builds a new dictionary on every call. The texts are read from resources at that moment,
        /// using the resource culture current then.
        /// </summary>
        private static Dictionary<HttpRequestMethods, string> GetResourceLookupTable()
        {
            Dictionary<HttpRequestMethods, string> enumerationTable = new Dictionary<HttpRequestMethods, string>
            {
                { HttpRequestMethods.post, Resources.HTTPRequestMethodsEnumerationPostText },
                { HttpRequestMethods.redirect, Resources.HTTPRequestMethodsEnumerationRedirectText }
            };
            return enumerationTable;
        }
    }
}
