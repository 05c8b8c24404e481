using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Security.Authorization.Exceptions
{
    /// <summary>
    /// An exception that is raised when a group is added via the API
    /// that does not map to a valid Windows/AD group.
    /// </summary>
    public class MissingWindowsGroupException : Exception
    {
        /// <summary>
        /// Key used to identify Group name.
        /// </summary>
        private const string MissingGroupNameKey = "group";

        /// <summary>
        /// Gets the name of the missing group.
        /// </summary>
        /// <value>
        /// The name of the missing group.
        /// </value>
        public string MissingGroup 
        { 
            get
            {
                // The group name is kept in Exception.Data under the "group" key, so it also
                // survives serialization through the base class.
                return this.Data[MissingGroupNameKey] as String;
            }

            set
            {
                this.Data[MissingGroupNameKey] = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Obrotro.DeliveryServices.Security.Authorization.Exceptions.MissingWindowsGroupException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="missingGroup">The missing group.</param>
        /// <param name="innerException">The inner exception.</param>
        public MissingWindowsGroupException(string message, string missingGroup, Exception innerException) : this(message, innerException)
        {
            // The chained constructor has already set the message and inner exception when the
            // group name is recorded.
            this.MissingGroup = missingGroup;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MissingWindowsGroupException"/> class.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="context">The context.</param>
        protected MissingWindowsGroupException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MissingWindowsGroupException"/> class.
        /// </summary>
        public MissingWindowsGroupException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MissingWindowsGroupException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public MissingWindowsGroupException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MissingWindowsGroupException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public MissingWindowsGroupException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
