namespace Obrotro.DeliveryServices.Security.Messages.Exceptions
{
    using System;


    /// <summary>
    /// Exception thrown when there is an error in the Request Token Choices document.
    /// </summary>
    public class RequestTokenChoicesException : System.Exception
    {
        /// <summary>
        /// Default Constructor.
        /// </summary>
        public RequestTokenChoicesException()
        : base()
        {
        }
        
        /// <summary>
        /// Constructor for exception with message and inner exception.
        /// </summary>
        public RequestTokenChoicesException(string message, Exception inner)
        : base(message, inner)
        {
        }
    }
}
