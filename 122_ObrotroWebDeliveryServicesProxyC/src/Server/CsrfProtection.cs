/*
 * Reads the semicolon-separated list of user agents excluded from CSRF protection from the config
 * file.
 */
using System;
using System.Configuration;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Server
{
    public class CsrfProtection: ConfigurationElement
    {
        private const string ExcludedUserAgentsAttribute = "excludedUserAgents";

        [ConfigurationProperty(ExcludedUserAgentsAttribute, IsRequired = true, IsKey = false, DefaultValue = "")]
        public string ExcludedUserAgentsString
        {
            get { return (string)this[ExcludedUserAgentsAttribute]; }
            set { this[ExcludedUserAgentsAttribute] = value; }
        }

        /// <summary>
        /// Splits on every call: "a;b" gives two entries, and the default empty string gives one
        /// empty entry.
        /// </summary>
        public string[] ExcludedUserAgents { get { return ExcludedUserAgentsString.Split(';'); } }
    }
}
