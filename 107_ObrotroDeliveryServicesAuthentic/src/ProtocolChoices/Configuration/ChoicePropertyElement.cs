using System.Configuration;

namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.ProtocolChoices.Configuration
{
    /// <summary>
    /// One name/value property of a protocol choice.
    /// </summary>
    public class ChoicePropertyElement : ConfigurationElement
    {
        private const string NamePropertyName = "name";
        private const string ValuePropertyName = "value";

        [ConfigurationProperty(NamePropertyName, IsKey = true, IsRequired = true, DefaultValue = "_")]
        public string Name { get { return (string)this[NamePropertyName]; } set { this[NamePropertyName] = value; } }

        [ConfigurationProperty(ValuePropertyName, IsRequired = true, DefaultValue = "")]
        public string Value { get { return (string)this[ValuePropertyName]; } set { this[ValuePropertyName] = value; } }
    }
}
