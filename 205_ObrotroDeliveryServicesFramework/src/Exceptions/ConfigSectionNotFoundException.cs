using System;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Exceptions
{
    /// <summary>
    /// Thrown when unable to find a configuration section.
    /// </summary>
    [Serializable]
    public class ConfigSectionNotFoundException : Exception
    {
        /// <summary>
        /// Values live in Exception.Data rather than in fields, so they are serialized with the
        /// base exception and the serialization constructor needs no extra code.
        /// </summary>
        private const string SECTION_NAME_KEY = "SectionName";
        private const string SECTION_TYPE_KEY = "SectionType";

        /// <summary>
        /// Name of the section that was not found
        /// </summary>
        public string SectionName
        {
            // Returns null when the value is unset or is not a string.
            get { return Data[SECTION_NAME_KEY] as string; }
            set { Data[SECTION_NAME_KEY] = value; }
        }

        /// <summary>
        /// The type of section that was not found
        /// </summary>
        public string SectionType
        {
            get { return Data[SECTION_TYPE_KEY] as string; }
            set { Data[SECTION_TYPE_KEY] = value; }
        }

        // For serialization
        // ReSharper disable UnusedMember.Local
        protected ConfigSectionNotFoundException(SerializationInfo info, StreamingContext context)
            // ReSharper restore UnusedMember.Local
        : base(info, context)
        {
        }

        public ConfigSectionNotFoundException()
        { }

        public ConfigSectionNotFoundException(string message) : base(message)
        {
        }

        public ConfigSectionNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
