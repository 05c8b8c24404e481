using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Security.Authorization.Exceptions
{
    /// <summary>
    /// An exception that is raised when a group SID is added via the API
    /// that does not map to a valid Windows/AD group.
    /// </summary>
    public class MissingWindowsGroupSidException : Exception
    {
        /// <summary>
        /// Key used to identify Group SID.
        /// </summary>
        private const string MissingGroupSidKey = "groupSid";

        /// <summary>
        /// Gets the SID of the missing group.
        /// </summary>
        /// <value>
        /// The SID of the missing group.
        /// </value>
        public string MissingGroupSid
        {
            get
            {
                // The value is kept in Exception.Data rather than in a field, so it goes along
                // with the exception's data dictionary. It reads as null when the key is missing.
                return this.Data[MissingGroupSidKey] as String;
            }

            set
            {
                // Setting null stores null under the key; the key is not removed.
                this.Data[MissingGroupSidKey] = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Obrotro.DeliveryServices.Security.Authorization.Exceptions.MissingWindowsGroupSidException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="missingGroupSid">The missing group sid.</param>
        /// <param name="innerException">The inner exception.</param>
        public MissingWindowsGroupSidException(string message, string missingGroupSid, Exception innerException) : this(message, innerException)
        {
            // The message and inner exception are set by the chained constructor before the SID is
            // recorded.
            this.MissingGroupSid = missingGroupSid;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="Obrotro.DeliveryServices.Security.Authorization.Exceptions.MissingWindowsGroupSidException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="missingGroupSid">The missing group sid.</param>
        public MissingWindowsGroupSidException(string message, string missingGroupSid) : this(message)
        {
            // The two-argument overload records the SID but has no inner exception.
            this.MissingGroupSid = missingGroupSid;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MissingWindowsGroupSidException"/> class.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="context">The context.</param>
        protected MissingWindowsGroupSidException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MissingWindowsGroupSidException"/> class.
        /// </summary>
        public MissingWindowsGroupSidException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MissingWindowsGroupSidException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public MissingWindowsGroupSidException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MissingWindowsGroupSidException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public MissingWindowsGroupSidException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
