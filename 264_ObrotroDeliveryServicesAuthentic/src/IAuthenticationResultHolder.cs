using Obrotro.DeliveryServices.Security.Authentication;

namespace Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces
{
    /// <summary>
    /// An object which has an authentication result for the Forms Conversation.
    /// </summary>
    public interface IAuthenticationResultHolder
    {
        /// <summary>
        /// Result of authentication conversation.
        /// </summary>
        AuthenticationResult AuthenticationResult { get; }
    }
}
