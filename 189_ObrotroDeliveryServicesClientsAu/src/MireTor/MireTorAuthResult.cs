using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServicesClients.Authentication.MireTor
{
    /// <summary>
    /// Holds either RequestTokenResponse or Challenge depending on State; the other member stays
    /// null.
    /// </summary>
    public class MireTorAuthResult
    {
        /// <summary>
        /// Request processing status
        /// </summary>
        public AuthResultState State
        {
            get;
            set;
        }

        /// <summary>
        /// Token response received when the request was successful
        /// </summary>
        public RequestTokenResponse RequestTokenResponse
        {
            get;
            set;
        }

        /// <summary>
        /// Challenge received when the service requires authentication
        /// </summary>
        public ObneZoChallenge Challenge
        {
            get;
            set;
        }
    }
}
