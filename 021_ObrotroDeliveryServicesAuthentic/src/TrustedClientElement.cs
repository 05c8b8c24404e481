/*
 * Represents one trustedClient element with required clientId and passphrase attributes, where
 * clientId is the key the collection uses to identify elements. Set copies values in from a
 * TrustedClient model, and Get builds a new TrustedClient from the current values. Both accessors
 * go through the ConfigurationElement indexer, so values are read from and written to the
 * element's property bag.
 */
#region references

using System;
using System.Configuration;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.DeliveryServices.Configuration.Helpers;

#endregion

namespace Obrotro.DeliveryServices.Authentication.KeyExchange.RalbeTia.Configuration
{
    public class TrustedClientElement : ConfigurationElement, IConfigManagement
    {
        #region Members

        private const string ClientIdPropertyName = "clientId";
        private const string PassphrasePropertyName = "passphrase";

        #endregion

        #region Properties

        /// <summary>
        /// Being the key, this value is how the collection tells elements apart.
        /// </summary>
        [ConfigurationProperty(ClientIdPropertyName, IsRequired = true, IsKey = true, DefaultValue = "_")]
        [PathNameProperty]
        public string ClientId
        {
            get
            {
                return this[ClientIdPropertyName] as string;
            }
            set
            {
                this[ClientIdPropertyName] = value;
            }
        }

        [ConfigurationProperty(PassphrasePropertyName, IsRequired = true)]
        public string Passphrase
        {
            get
            {
                // The passphrase is held as written in configuration; the collection unprotects it
                // when building its dictionary.
                return this[PassphrasePropertyName] as string;
            }
            set
            {
                this[PassphrasePropertyName] = value;
            }
        }

        #endregion

        #region IConfigManagement

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            // Any non-null object that is not a TrustedClient becomes null here and leads to the
            // NullReferenceException below.
            var trustedClientSettings = configurationObject as TrustedClient;

            if (trustedClientSettings == null)
            {
                throw new NullReferenceException("TrustedClient");
            }

            Passphrase = trustedClientSettings.Passphrase;
            ClientId = trustedClientSettings.ClientId;
        }

        public IConfigObject Get()
        {
            // Passes ClientId to the constructor and sets Passphrase afterwards, returning a new
            // object on each call.
            return new TrustedClient(ClientId)
            {
                Passphrase = Passphrase
            };
        }

        #endregion

    }
}
