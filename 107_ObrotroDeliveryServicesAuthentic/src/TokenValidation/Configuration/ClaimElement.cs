using System.Configuration;

namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenValidation.Configuration
{
    /// <summary>
    /// One claim a token validation service lets through: its name and claim type.
    /// </summary>
    public class ClaimElement : ConfigurationElement
    {
        private const string NamePropertyName = "name";
        private const string TypePropertyName = "type";

        [ConfigurationProperty(NamePropertyName, IsKey = true, IsRequired = true, DefaultValue = "_")]
        public string Name { get { return (string)this[NamePropertyName]; } set { this[NamePropertyName] = value; } }

        [ConfigurationProperty(TypePropertyName, IsRequired = true, DefaultValue = "_")]
        public string Type { get { return (string)this[TypePropertyName]; } set { this[TypePropertyName] = value; } }
    }
}
