using System;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Exceptions
{
    /// <summary>
    /// Exception raised when the AG returns an error.
    /// </summary>
    public class AGException : Exception
    {
        /// <summary>
        /// Carries only a message, with no inner exception or fault details.
        /// </summary>
        public AGException(string message) : base(message) { }
    }
}
