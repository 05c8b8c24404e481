// The obrotro.deliveryservices/passwordManager section: <passwordManager endpoint="https://pm/MPMService/" capability="question" />
using System.Configuration;

namespace Obrotro.DeliveryServices.PasswordManager.Configuration.Model
{
    public class PasswordManagerSection : ConfigurationSection
    {
        [ConfigurationProperty("endpoint", IsRequired = true)]
        public string Endpoint
        {
            get { return (string)this["endpoint"]; }
        }

        [ConfigurationProperty("capability", IsRequired = false, DefaultValue = "question")]
        public string Capability
        {
            get { return (string)this["capability"]; }
        }
    }
}
