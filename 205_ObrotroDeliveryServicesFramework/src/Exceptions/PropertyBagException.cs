using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Exceptions
{
    /// <summary>
    /// Thrown when one of the expected values from the property bag is NULL
    /// </summary>
    [Serializable]
    public class PropertyBagException : Exception
    {
        /// <summary>
        /// Kept in Exception.Data, so the name is serialized with the base exception.
        /// </summary>
        private const string PROPERTY_KEY = "PropertyName";

        /// <summary>
        /// Name of the property from the bag that is NULL
        /// </summary>
        public string PropertyName
        {
            // Returns null when the value is unset or is not a string.
            get { return Data[PROPERTY_KEY] as string; }
            set { Data[PROPERTY_KEY] = value; }
        }

        // For serialization
        // ReSharper disable UnusedMember.Local
        protected PropertyBagException(SerializationInfo info, StreamingContext context)
            // ReSharper restore UnusedMember.Local
            : base(info, context)
        {
        }

        public PropertyBagException()
        { }

        public PropertyBagException(string message)
            : base(message)
        {
        }

        public PropertyBagException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
