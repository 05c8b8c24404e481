/*
 * Converts enum values to strings and back for a given enum type. ToString lowercases the member's
 * name and FromString parses while ignoring case, so a member named Full round-trips through
 * "full".
 */
using System;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.ResourceSerialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract
{
    public class EnumValueAttributeHandler : IAttributeValueHandler
    {
        private readonly Type enumType;

        public EnumValueAttributeHandler(Type enumType)
        {
            this.enumType = enumType;
        }

        public string ToString(object value)
        {
            return Enum.GetName(enumType, value).ToLower();
        }

        public object FromString(string stringValue)
        {
            return Enum.Parse(enumType, stringValue, true);
        }
    }
}
