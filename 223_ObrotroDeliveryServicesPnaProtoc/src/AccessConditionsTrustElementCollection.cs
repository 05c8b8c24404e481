/*
 * Holds the list of trust elements together with a headerValiditySeconds attribute, and converts
 * the whole list to and from an AccessConditionsTrustSettings model. Set empties the collection
 * and then rebuilds it, creating one element per model trust through that element's own Set before
 * copying the validity period. Get runs each stored element through its Get and gathers the
 * results, plus the period, into a new settings object. The per-entry field mapping lives only in
 * AccessConditionsTrustElement.
 */
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFrontConfiguration.Interfaces;
using System;
using System.Configuration;
using System.Linq;
namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Configuration
{
    [ConfigurationCollection(typeof(AccessConditionsTrustElement))]
    public class AccessConditionsTrustElementCollection : ConfigurationElementCollection<string, AccessConditionsTrustElement>, IConfigManagement
    {
        private const string HeaderValiditySecondsAttributeName = "headerValiditySeconds";

        /// <summary>
        /// Gets or sets the headerValiditySeconds attribute.
        /// </summary>
        /// <value>
        /// Time server HTTP header then is valid since it was received.
        /// </value>
        [ConfigurationProperty(HeaderValiditySecondsAttributeName, IsRequired = true, IsKey = false, DefaultValue = "300")]
        public int HeaderValiditySeconds
        {
            get { return (int)base[HeaderValiditySecondsAttributeName]; }
            set { base[HeaderValiditySecondsAttributeName] = value; }
        }

        /// <summary>
        /// The lookup is by server name, the element's key attribute. BaseGet returns null for a
        /// name that is not present, so callers must check for null.
        /// </summary>
        public AccessConditionsTrustElement this[string key]
        {
            get { return (AccessConditionsTrustElement)BaseGet(key); }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            var trusts = configurationObject as AccessConditionsTrustSettings;

            if (trusts == null)
            {
                throw new NullReferenceException("AccessConditionsTrusts");
            }

            // Clearing first makes Set a full replacement: trusts absent from the model are
            // dropped rather than merged with the old entries.
            Clear();
            foreach (var trust in trusts.AccessConditionsTrusts)
            {
                var accessConditionsTrust = new AccessConditionsTrustElement();
                accessConditionsTrust.Set(trust);

                Add(accessConditionsTrust);
            }

            HeaderValiditySeconds = trusts.HeaderValidityPeriod;
        }

        public IConfigObject Get()
        {
            var trusts = new AccessConditionsTrustSettings();
            // The Cast succeeds because AccessConditionsTrustElement.Get always returns an
            // AccessConditionsTrust. ToList materialises the sequence so that ForEach can add each
            // item to the settings list.
            Entries().Select(ent => ent.Get()).Cast<AccessConditionsTrust>().ToList().ForEach(trusts.AccessConditionsTrusts.Add);
            trusts.HeaderValidityPeriod = HeaderValiditySeconds;
            return trusts;
        }
    }
}
