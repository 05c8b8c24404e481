// The password manager settings of the self-service account management forms: where the password
// manager's web services live and which capability ("question", "policy") it offers.
namespace Obrotro.DeliveryServices.PasswordManager.Configuration.Model
{
    public class PasswordManagerSettings
    {
        public string PasswordManagerEndpoint { get; set; }

        public string PasswordManagerCapability { get; set; }
    }
}
