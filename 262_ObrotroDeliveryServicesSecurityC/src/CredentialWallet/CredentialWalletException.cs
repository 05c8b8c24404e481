using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.CredentialWallet
{
    /// <summary>
    /// Exception thrown if an error occurs when working with the credential wallet.
    /// </summary>
    public class CredentialWalletException : Exception
    {
        /// <summary>
        /// Constructs an empty exception.
        /// </summary>
        public CredentialWalletException()
        {
        }

        /// <summary>
        /// Constructs an exception with the supplied message.
        /// </summary>
        /// <param name="message">The message providing details for this exception.</param>
        public CredentialWalletException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructs an exception with the supplied message as well as the inner exception.
        /// </summary>
        /// <param name="message">The message providing details for this exception.</param>
        /// <param name="exception">The inner exception that caused this exception to be thrown.</param>
        public CredentialWalletException(string message, Exception exception)
            : base(message, exception)
        {
        }

        /// <summary>
        /// Constructs an exception with the supplied info stream and context.
        /// </summary>
        /// <param name="info">The serialization information to provide details for deserialization.</param>
        /// <param name="context">The context to provide more information for deserialization.</param>
        public CredentialWalletException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
