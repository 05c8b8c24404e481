using System;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization
{
    /// <summary>
    /// The two methods should round-trip: FromString(ToString(v)) gives back a value equal to v. An
    /// object argument lets one handler serve any attribute type.
    /// </summary>
    public interface IAttributeValueHandler
    {
        /// <summary>
        /// Convert an arbitrary value to its string representation.  
        /// </summary>
        /// <param name="value">The value to serialized.</param>
        /// <returns>XML string representation of <c>value</c></returns>
        string ToString(object value);

        /// <summary>
        /// Convert the specified XML string to the runtime value.
        /// </summary>
        /// <param name="stringValue">The XML string to deserialize.</param>
        /// <returns>The deserialized value.</returns>
        object FromString(string stringValue);
    }
}
