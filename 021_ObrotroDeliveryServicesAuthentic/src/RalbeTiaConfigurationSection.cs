/*
 * Maps a configuration section holding a trustedClients collection to and from the
 * PreSharedKeySettings model. Set and Get pass the work down to TrustedClientCollection, which
 * converts each element in turn. RalbeTiaSettings is a separate read path: on first access it
 * wraps the collection's dictionary of client ids to unprotected passphrases and keeps that object
 * for later calls.
 */
#region references

using System;
using System.Configuration;
using Obrotro.DeliveryServices.Authentication.KeyExchange.RalbeTia.Configuration.Settings;
using Obrotro.DeliveryServices.Authentication.KeyExchange.RalbeTia.Configuration.Properties;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFrontConfiguration.Interfaces;


#endregion

namespace Obrotro.DeliveryServices.Authentication.KeyExchange.RalbeTia.Configuration
{
    public class RalbeTiaConfigurationSection : ConfigurationSection, IAuthenticationSettingsSection
    {

        #region Members

        private const string TrustedClientCollectionName = "trustedClients";

        #endregion

        #region Properties

        [ConfigurationProperty(TrustedClientCollectionName)]
        public TrustedClientCollection TrustedClientsCollection
        {
            get
            {
                // The "as" cast yields null rather than throwing if the stored value is not a
                // TrustedClientCollection.
                return this[TrustedClientCollectionName] as TrustedClientCollection;
            }
            set
            {
                this[TrustedClientCollectionName] = value;
            }
        }

        private RalbeTiaSettings pskSettings;

        public RalbeTiaSettings RalbeTiaSettings
        {
            // The first read builds the settings and stores them in pskSettings, so later reads
            // return that same object; reading TrustedClients here triggers the collection's
            // passphrase unprotection.
            get { return pskSettings ?? (this.pskSettings = new RalbeTiaSettings { TrustedClients = TrustedClientsCollection.TrustedClients }); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Accepts only a PreSharedKeySettings; any other non-null type throws
        /// NullReferenceException, and the collection's existing entries are replaced.
        /// </summary>
        public  void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            var preSharedKeySettings = configurationObject as PreSharedKeySettings;
            if (preSharedKeySettings == null)
            {
                throw new NullReferenceException("PreSharedKeySettings");
            }

            TrustedClientsCollection.Set(preSharedKeySettings.TrustedClients);
        }
        
        public IConfigObject Get()
        {
            // The cast holds because TrustedClientCollection.Get always returns a TrustedClients
            // instance.
            return new PreSharedKeySettings
            {
                TrustedClients = (TrustedClients)TrustedClientsCollection.Get()
            };
        }

        #endregion
        
        #region IConfigManagementSection

        public string SectionName
        {
            // The name comes from the section as declared in the loaded configuration.
            get { return this.SectionInformation.Name; }
        }
        #endregion
    }
}
