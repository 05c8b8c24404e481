namespace Obrotro.DeliveryServices.ResourcesCommon.Customization
{
    using System;

    /// <summary>
    /// Exception that is specific to a validation failure.
    /// </summary>
    public class ValidationException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationException"/> class.
        /// </summary>
        /// <param name="errorMsg">A formatted error message</param>
        /// <param name="parameters">A set of parameters for the formatted error message</param>
        public ValidationException(string errorMsg, params object[] parameters) : base(string.Format(errorMsg, parameters))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationException"/> class.
        /// </summary>
        /// <param name="errorMsg">The error message</param>
        /// <param name="innerException">The inner exception</param>
        public ValidationException(string errorMsg, Exception innerException) : base(errorMsg, innerException)
        {
        }
    }
}
