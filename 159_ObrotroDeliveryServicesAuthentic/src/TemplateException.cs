namespace Obrotro.DeliveryServices.Authentication.Forms.Template
{
    using System;

    /// <summary>
    /// The base class for .NET Forms exception.
    /// </summary>
    public class TemplateException : Exception
    {
        #region Instance methods

        /// <summary>
        /// Initializes a new instance of the TemplateException class using an inner exception.
        /// </summary>
        /// <param name="message">A message to describe why this exception is being thrown.</param>
        /// <param name="innerException">The inner exception that is being wrapped by this exception.</param>
        public TemplateException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the TemplateException class with a mesage.
        /// </summary>
        /// <param name="message">A message to describe why this exception is being thrown.</param>
        public TemplateException(string message)
            : base(message)
        {
        }
        #endregion
    }
}
