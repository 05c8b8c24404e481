using System.Linq;

namespace Obrotro.DeliveryServicesClients.Authentication
{
    /// <summary>
    /// Represents the various states possible while analyzing a clients http request for authenticating it
    /// </summary>
    public enum AuthResultState
    {
        /// <summary>
        /// Client supplied correct credentials for authentication
        /// </summary>
        TokenResponseReceived,
        /// <summary>
        /// Client supplied incorrect details, challenge recieved from DS AG for invalid credentials
        /// </summary>
        ChallengeReceived,
    }
}
