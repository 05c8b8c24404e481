using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Install.Exceptions
{
    /// <summary>
    /// Represents a problem copying files for an install.
    /// </summary>
    [Serializable]
    public class TemplateFileCopyException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the TemplateFileCopyException class.
        /// </summary>
        /// <param name="inner">Exception to expose as the property of this object.</param>
        public TemplateFileCopyException(Exception inner)
            : base(inner.Message, inner) {}

        #region Serialization Constructors
        /// <summary>
        /// The serialization constructor is required for [Serializable] exceptions to cross
        /// AppDomain or remoting boundaries.
        /// </summary>
        protected TemplateFileCopyException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion

        #region Constructors
        public TemplateFileCopyException() {}
        public TemplateFileCopyException(string message) : base(message) { }
        public TemplateFileCopyException(string message, System.Exception innerException)
            : base(message, innerException) { }
        #endregion
    }
}
