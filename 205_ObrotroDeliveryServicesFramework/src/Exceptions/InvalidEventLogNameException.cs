using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Exceptions
{
    /// <summary>
    /// Conflicting logname provided for a particiular source
    /// </summary>
    [Serializable]
    public class InvalidEventLogNameException : Exception
    {
        /// <summary>
        /// All three names are kept in Exception.Data, so they are serialized with the base
        /// exception.
        /// </summary>
        private const string SOURCE_NAME_KEY = "ExistingSourceName";
        private const string LOG_NAME_KEY = "ExistingLogName";
        private const string GIVEN_LOG_NAME_KEY = "GivenLogName";

        /// <summary>
        /// Existing source that the logname conflicts with
        /// </summary>
        public string ExistingSourceName
        {
            get { return Data[SOURCE_NAME_KEY] as string; }
            set { Data[SOURCE_NAME_KEY] = value; }
        }
        
        /// <summary>
        /// The existing log name for the provided source
        /// </summary>
        public string ExistingLogName
        {
            get { return Data[LOG_NAME_KEY] as string; }
            set { Data[LOG_NAME_KEY] = value; }
        }
        
        /// <summary>
        /// Incorrect name provided
        /// </summary>
        public string GivenLogName
        {
            get { return Data[GIVEN_LOG_NAME_KEY] as string; }
            set { Data[GIVEN_LOG_NAME_KEY] = value; }
        }

        /// <summary>
        /// Sets no message, so Message is the default Exception text. The three names are only
        /// available through these properties and Data.
        /// </summary>
        public InvalidEventLogNameException(string existingSourceName, string existingLogName, string givenLogName)
        {
            ExistingSourceName = existingSourceName;
            ExistingLogName = existingLogName;
            GivenLogName = givenLogName;
        }

        // For serialization
        // ReSharper disable UnusedMember.Local
        protected InvalidEventLogNameException(SerializationInfo info, StreamingContext context)
            // ReSharper restore UnusedMember.Local
            : base(info, context)
        {
        }

        public InvalidEventLogNameException()
        {
        }

        public InvalidEventLogNameException(string message)
            : base(message)
        {
        }

        public InvalidEventLogNameException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
