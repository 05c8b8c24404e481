/*
 * Binds one protocol choice from a .NET configuration section and converts it in both directions.
 * Each property reads and writes the base indexer under the private attribute-name constants, with
 * the nested name/value pairs held in a ChoicePropertyCollection. GetProtocolChoiceSettings turns
 * the element into an IProtocolChoiceSettings snapshot for consumers. Get builds an
 * AuthenticationProtocolChoice model from the element, and Set writes such a model back into it.
 * For the nested properties, Get and Set hand off to the collection's own Get and Set.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Interfaces = Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices.Configuration
{
    public class ProtocolChoiceElement : ConfigurationElement, IConfigManagement
    {
        private const string PropertiesCollectionName = "properties";

        [ConfigurationProperty(ProtocolPropertyName, IsRequired = true, IsKey = true, DefaultValue = "_")]
        [PathNameProperty]
        public string Protocol { get { return this[ProtocolPropertyName] as string; } set { this[ProtocolPropertyName] = value; } }

        [ConfigurationProperty(RelativeUrlPropertyName, IsRequired = true, DefaultValue = "_")]
        public string RelativeUrl { get { return this[RelativeUrlPropertyName] as string; } set { this[RelativeUrlPropertyName] = value; } }

        [ConfigurationProperty(EnabledPropertyName, IsRequired = true, DefaultValue = false)]
        public bool Enabled { get { return (bool)this[EnabledPropertyName]; } set { this[EnabledPropertyName] = value; } }

        [ConfigurationProperty(ConfigurationPathPropertyName, IsRequired = false, DefaultValue = "")]
        public string ConfigurationPath { get { return this[ConfigurationPathPropertyName] as string; } set { this[ConfigurationPathPropertyName] = value; } }

        [ConfigurationProperty(PropertiesCollectionName, IsRequired = false)]
        public ChoicePropertyCollection PropertyCollection { get { return this[PropertiesCollectionName] as ChoicePropertyCollection; } set { this[PropertiesCollectionName] = value; } }

        /// <summary>
        /// Copies the nested name/value elements into a new dictionary, so a missing or empty
        /// collection gives an empty dictionary rather than null; Dictionary.Add throws
        /// ArgumentException if two elements share a name, for example two entries both named x.
        /// </summary>
        private IDictionary<string, string> ChoiceProperties()
        {
            IDictionary<string, string> properties = new Dictionary<string, string>();

            ChoicePropertyCollection propertyCollection = this.PropertyCollection;

            if (propertyCollection == null || propertyCollection.Count == 0)
            {
                return properties;
            }

            foreach (ChoicePropertyElement item in propertyCollection)
            {
                properties.Add(item.Name, item.Value);
            }

            return properties;
        }

        #region Implementation of IConfigManagement

        /// <summary>
        /// These are the attribute names used in the configuration XML, and the
        /// ConfigurationProperty declarations above refer to them.
        /// </summary>
        private const string ProtocolPropertyName = "protocol";
        private const string RelativeUrlPropertyName = "relativeUrl";
        private const string EnabledPropertyName = "enabled";
        private const string ConfigurationPathPropertyName = "path";

        /// <summary>
        /// Only the relative URL, enabled flag and properties go into the snapshot, while Protocol
        /// and ConfigurationPath are left out; each call builds a new object and a new dictionary.
        /// </summary>
        public Interfaces.IProtocolChoiceSettings GetProtocolChoiceSettings()
        {
            return new Abstractions.ProtocolChoiceSettingsBase
            {
                RelativeUrl = RelativeUrl,
                Properties = ChoiceProperties(),
                IsEnabled = Enabled,
            };
        }

        /// <summary>
        /// Overwrites every field of this element from a model object: a null argument throws
        /// ArgumentNullException, and a non-null object of another type throws
        /// NullReferenceException.
        /// </summary>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            AuthenticationProtocolChoice protocol = configurationObject as AuthenticationProtocolChoice;

            if (protocol == null)
            {
                throw new NullReferenceException("AuthenticationProtocolChoice");
            }

            Protocol = protocol.Name;
            RelativeUrl = protocol.RelativeUrl;
            Enabled = protocol.Enabled;
            // The nested collection converts the model's ChoiceProperties into its own elements.
            PropertyCollection.Set(protocol.ChoiceProperties);
            ConfigurationPath = protocol.Path;
        }

        /// <summary>
        /// This is the inverse of Set and builds a new model named by Protocol; the collection's
        /// Get result is cast to ChoiceProperties, so any other type throws InvalidCastException.
        /// </summary>
        public IConfigObject Get()
        {
            return new AuthenticationProtocolChoice(Protocol)
            {
                ChoiceProperties = (ChoiceProperties)PropertyCollection.Get(),
                Enabled = Enabled,
                RelativeUrl = RelativeUrl,
                Path = ConfigurationPath
            };
        }

        #endregion
    }
}
