using System;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Exceptions
{
    /// <summary>
    /// A property name that is no setting of the item.
    /// </summary>
    [Serializable]
    public class InvalidPSPropertyException : Exception
    {
        public InvalidPSPropertyException(string propertyName)
            : base(string.Format("'{0}' is not a property of this item.", propertyName))
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; private set; }
    }
}
