/*
 * Holds the configured list of logon domains plus an optional default. Every read checks that no
 * domain appears twice, ignoring case, and that the default is one of the listed domains. ToArray
 * is the shared check used by GetDefaultDomain and Get, and Set replaces the whole list from a
 * model object.
 */
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration.Properties;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration
{
	[ConfigurationCollection(typeof(DomainSelectionElement))]
	public class DomainSelectionCollection : ConfigurationElementCollection<string, DomainSelectionElement>, IDictionaryArrayProvider, IConfigManagement
	{
	    private const string DefaultDomainPropertyName = "default";

        [ConfigurationProperty(DefaultDomainPropertyName, IsRequired = false, DefaultValue = null)]
		public string DefaultDomain
		{
		    get { return (this[DefaultDomainPropertyName] as string); }
		    set { this[DefaultDomainPropertyName] = value; }
		}

        /// <summary>
        /// An empty list returns null without looking at DefaultDomain. Otherwise the default must
        /// match a listed domain, ignoring case, so an unset default with domains present throws.
        /// Example: domains corp and lab with default LAB returns LAB exactly as written.
        /// </summary>
        public string GetDefaultDomain()
        {
            if (Count == 0)
            {
                return null;
            }
            string[] domains = ToArray();
            if (domains.Any(MatchesDomain(DefaultDomain)))
            {
                return DefaultDomain;
            }
            throw new ConfigurationErrorsException(Resources.DefaultDomainNotTrusted);
        }

        private static Func<string, bool> MatchesDomain(string testDomain)
        {
            // Ordinal, case-insensitive equality, so CORP and corp count as the same domain.
            return domain => String.Compare(testDomain, domain, StringComparison.OrdinalIgnoreCase) == 0;
        }

		public string[] ToArray()
		{
			var domains = new List<string>();
			var selection = this.Cast<DomainSelectionElement>().Select((domain => domain.Domain));
            foreach (var domain in selection)
			{
			    // Each entry is compared with the ones already kept, so entries corp then Corp
			    // throw on the second one; the configured order is kept.
			    if (domains.Any(MatchesDomain(domain)))
			    {
			        throw new ConfigurationErrorsException(String.Format(Resources.DomainAlreadySpecified, domain));
			    }
                domains.Add(domain);
			}
			return domains.ToArray();
		}

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            var defaults = configurationObject as DomainSelection;
            if (defaults == null)
            {
                throw new NullReferenceException("DomainSelection");
            }
            DefaultDomain = defaults.DefaultDomain;
            // The default is written before the entries are replaced, and existing entries are
            // cleared so none survive from the earlier configuration.
            Clear();
            foreach (var option in defaults.Select(domain => new DomainSelectionElement {Domain = domain}))
            {
                Add(option);
            }
        }

        public IConfigObject Get()
        {
            var domainSelection = new DomainSelection();
            domainSelection.AddRange(ToArray());
            domainSelection.DefaultDomain = DefaultDomain;
            return domainSelection;
        }
    }
}
