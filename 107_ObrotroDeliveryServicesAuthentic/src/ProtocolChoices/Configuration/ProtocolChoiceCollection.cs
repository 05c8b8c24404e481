using System;
using System.Collections.Generic;
using System.Configuration;
using Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices.Interfaces;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices.Configuration
{
    /// <summary>
    /// The protocol choices of the authentication service, keyed by protocol name.
    /// </summary>
    [ConfigurationCollection(typeof(ProtocolChoiceElement))]
    public class ProtocolChoiceCollection : ConfigurationElementCollection<string, ProtocolChoiceElement>, IConfigManagement
    {
        public IDictionary<string, IProtocolChoiceSettings> ProtocolChoiceSettings()
        {
            var choices = new Dictionary<string, IProtocolChoiceSettings>();
            foreach (var element in Entries())
            {
                choices.Add(element.Protocol, element.GetProtocolChoiceSettings());
            }
            return choices;
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            var choices = configurationObject as AuthenticationProtocolChoices;
            if (choices == null)
            {
                throw new NullReferenceException("AuthenticationProtocolChoices");
            }

            Clear();
            foreach (var choice in choices)
            {
                var element = new ProtocolChoiceElement();
                element.Set(choice);
                Add(element);
            }
        }

        public IConfigObject Get()
        {
            var choices = new AuthenticationProtocolChoices();
            foreach (var element in Entries())
            {
                choices.Add((AuthenticationProtocolChoice)element.Get());
            }
            return choices;
        }
    }
}
