using System;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices.Configuration
{
    /// <summary>
    /// The properties of a protocol choice, read and written as the model's ChoiceProperties.
    /// </summary>
    [ConfigurationCollection(typeof(ChoicePropertyElement))]
    public class ChoicePropertyCollection : ConfigurationElementCollection<string, ChoicePropertyElement>, IConfigManagement
    {
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            var properties = configurationObject as ChoiceProperties;
            if (properties == null)
            {
                throw new NullReferenceException("ChoiceProperties");
            }

            Clear();
            foreach (var pair in properties)
            {
                Add(new ChoicePropertyElement { Name = pair.Key, Value = pair.Value });
            }
        }

        public IConfigObject Get()
        {
            var properties = new ChoiceProperties();
            foreach (var element in Entries())
            {
                properties.Add(element.Name, element.Value);
            }
            return properties;
        }
    }
}
