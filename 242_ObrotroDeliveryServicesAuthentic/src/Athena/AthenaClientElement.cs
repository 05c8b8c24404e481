/*
 * Maps a configuration element with required id and secret attributes to and from two shapes:
 * BuildAthenaClientSettings produces the runtime settings object, while Get and Set copy the same
 * two values to and from the AthenaClient management model. Each call copies the current attribute
 * values into a new object, so later edits to the element do not reach objects already returned.
 */
using System;
using System.Configuration;
using Obrotro.StoreFront.Model.Authentication.Athena;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Configuration.Athena
{
    public class AthenaClientElement : ConfigurationElement, IConfigManagement
    {
        private const string ClientNameAttributeName = "id";
        private const string SecretAttributeName = "secret";

        [ConfigurationProperty(ClientNameAttributeName, IsRequired = true)]
        public string Client
        {
            get { return (string)this[ClientNameAttributeName]; }
            set { this[ClientNameAttributeName] = value; }
        }

        [ConfigurationProperty(SecretAttributeName, IsRequired = true)]
        public string Secret
        {
            get { return (string)this[SecretAttributeName]; }
            set { this[SecretAttributeName] = value; }
        }

        public AthenaClientSettings BuildAthenaClientSettings()
        {
            return new AthenaClientSettings {Id = Client, Secret = Secret};
        }

        /// <summary>
        /// Accepts only an AthenaClient; null throws ArgumentNullException and any other type
        /// throws NullReferenceException, both before either attribute is changed.
        /// </summary>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            var model = configurationObject as AthenaClient;
            if (model == null)
            {
                throw new NullReferenceException("athenaClient");
            }
            Client = model.Id;
            Secret = model.Secret;
        }

        public IConfigObject Get()
        {
            return new AthenaClient {Id = Client, Secret = Secret};
        }
    }
}
