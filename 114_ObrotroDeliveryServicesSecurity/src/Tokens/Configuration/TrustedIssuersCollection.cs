/*
 * Configuration collection of trusted issuer elements that also carries the decipher certificate
 * id for the group. TrustedIssuersSettings converts the configured elements into a
 * TrustedIssuersSettingsBase for the token factories. Set and Get copy the whole group to and from
 * a TrustedIssuers model object.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Configuration.Interfaces;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Security.Tokens.Abstractions;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Abstractions;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces;
using Obrotro.StoreFront.Model.TokenManagement;
using Obrotro.StoreFrontConfiguration.Interfaces;


namespace Obrotro.DeliveryServices.Security.Tokens.Configuration
{
    [ConfigurationCollection(typeof(TrustedIssuerElement))]
    public class TrustedIssuersCollection : ConfigurationElementCollection<string, TrustedIssuerElement>, IConfigManagement
    {
        private const string DecipherPropertyName = "decipherId";

        /// <summary>
        /// The value is kept in the element's property bag under "decipherId", and the getter
        /// returns null if the stored value is not a string.
        /// </summary>
        [ConfigurationProperty(DecipherPropertyName, IsRequired = true, DefaultValue = "_")]
        [PathNameProperty]
        public string DecipherId
        {
            get {return base[DecipherPropertyName] as string;}
            set {base[DecipherPropertyName] = value;}
        }

        private ITrustedIssuersSettings trustedIssuersSettings;
        /// <summary>
        /// Built on first read and then kept. Nothing in this class clears the cached object, so
        /// later changes made through Set do not appear in it.
        /// </summary>
        public ITrustedIssuersSettings TrustedIssuersSettings
        {
            get
            {
                if (trustedIssuersSettings == null)
                {
                    BuildTrustedIssuersSettings();
                }

                return trustedIssuersSettings;
            }
        }

        private void BuildTrustedIssuersSettings()
        {
            trustedIssuersSettings = new TrustedIssuersSettingsBase {DecipherId = DecipherId };
            // Each element contributes its own TrustedIssuerSettings object, in collection order.
            foreach (TrustedIssuerElement element in this)
            {
                trustedIssuersSettings.Add(element.TrustedIssuerSettings);
            }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (null == configurationObject)
            {
                throw new ArgumentNullException("configurationObject");
            }

            // Any object that is not a TrustedIssuers is rejected with NullReferenceException.
            var trustedIssuers = configurationObject as TrustedIssuers;
            if (null == trustedIssuers)
            {
                throw new NullReferenceException("TrustedIssuers");
            }

            DecipherId = trustedIssuers.DecipherId;
            // The existing elements are cleared first, so the collection ends up holding exactly
            // the given issuers rather than a merge with the old ones.
            Clear();

            foreach (var trustedIssuer in trustedIssuers)
            {
                var trustedIssuerElement = new TrustedIssuerElement();
                trustedIssuerElement.Set(trustedIssuer);
                Add(trustedIssuerElement);
            }
        }

        public IConfigObject Get()
        {
            var trustedIssuers = new TrustedIssuers{ DecipherId = DecipherId };
            // Each entry's Get result is cast to TrustedIssuer, so an entry that returns any other
            // type throws InvalidCastException.
            trustedIssuers.AddRange(Entries().Select(ti => (TrustedIssuer)ti.Get()));
            
            return trustedIssuers; 
        }
    }
}
