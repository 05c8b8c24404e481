/*
 * Defines the trustedClients collection of TrustedClientElement items keyed by string. Set and Get
 * convert between the TrustedClients model and the elements, one element per client. The
 * TrustedClients property takes a separate read path: on first read it builds a dictionary mapping
 * each client id to its unprotected passphrase and stores it in a field, so later reads return
 * that same dictionary.
 */
#region references

using System;
using System.Configuration;
using System.Linq;
using System.Collections.Generic;
using Obrotro.DeliveryServices.DelegatedFormsAuthentication.Server.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFrontConfiguration.Interfaces;

#endregion

namespace Obrotro.DeliveryServices.Authentication.KeyExchange.RalbeTia.Configuration
{
    [ConfigurationCollection(typeof(TrustedClientElement), AddItemName = "trustedClient")]
    public class TrustedClientCollection : ConfigurationElementCollection<string, TrustedClientElement>, IConfigManagement
    {
        #region IConfigManagement

        /// <summary>
        /// Accepts only a TrustedClients instance; any other non-null type throws
        /// NullReferenceException.
        /// </summary>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            var trustedClients = configurationObject as TrustedClients;
            if (!(configurationObject is TrustedClients))
            {
                throw new NullReferenceException("TrustedClients");
            }

            // Clearing first means Set replaces the whole collection rather than merging into it.
            Clear();

            // foreach TrustedClient create a TrustedClientElement, add it
            foreach (var client in trustedClients)
            {
                var trustedClient = new TrustedClientElement();
                trustedClient.Set(client);
                Add(trustedClient);
            }
        }

        /// <summary>
        /// Builds a new TrustedClients, adding one TrustedClient per element in collection order.
        /// </summary>
        public IConfigObject Get()
        {
            var clients = new TrustedClients();

            // ToList enforces serialisation of all entries in the collection before continuing
            Entries().ToList().ForEach(ent => clients.Add((TrustedClient)ent.Get()));

            return clients;
        }

        #endregion

        #region Build Trusted Client List

        /// <summary>
        /// Dictionary.Add throws ArgumentException if two elements share a ClientId, so client ids
        /// must be unique here.
        /// </summary>
        private void BuildTrustedClients()
        {
            trustedClients = new Dictionary<string, string>();

            foreach (TrustedClientElement client in this)
            {
                // Passphrases are unprotected using the source file of this collection; Mono records
                // source files only for attributes, so there the passphrase's own is taken.
                var dfaData = new DFAProtectedData(ElementInformation.Source ?? client.ElementInformation.Properties["passphrase"].Source);
                // The stored passphrase is the protected form; only the unprotected value goes
                // into the dictionary.
                trustedClients.Add(client.ClientId, dfaData.Unprotect(client.Passphrase));
            }
        }

        #endregion Build Trusted Client List

        #region Properties

        /// <summary>
        /// Stays null until TrustedClients is first read.
        /// </summary>
        private Dictionary<string, string> trustedClients;

        public IDictionary<string, string> TrustedClients
        {
            get
            {
                if (trustedClients == null)
                {
                    BuildTrustedClients();
                }

                return trustedClients;
            }
        }

        #endregion
    }
}
