/*
 * Collection of authentication-method elements that exposes them either as a string array of
 * Method values or as a list of AuthenticationMethod enum values.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Server
{
    [ConfigurationCollection(typeof(AuthMethodElement))]
    public class AuthMethodCollection : ConfigurationElementCollection<string, AuthMethodElement>, IDictionaryArrayProvider
    {
        public string[] ToArray()
        {
            return this.Cast<AuthMethodElement>().Select(element => element.Method).ToArray();
        }

        public List<AuthenticationMethod> ToAuthMethodList()
        {
            // Parses ParseString, not Method, ignoring case; Enum.Parse throws ArgumentException
            // when a value names no enum member.
            return this.Cast<AuthMethodElement>().Select(element => (AuthenticationMethod)System.Enum.Parse(typeof(AuthenticationMethod), element.ParseString, true)).ToList();
        }
    }
}
