namespace Obrotro.DeliveryServices.ResourcesCommon.Customization
{
    using System;

    /// <summary>
    /// Class that wraps and forwards the inner exception to the caller.
    /// </summary>
    public class UserCodeException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserCodeException"/> class.
        /// </summary>
        /// <param name="errorMsg">A formatted error message</param>
        /// <param name="innerException">The inner exception to forward.</param>
        public UserCodeException(string errorMsg, Exception innerException)
            : base(errorMsg, innerException)
        {
        }
    }
}
