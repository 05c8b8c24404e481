/*
 * Holds one farm zone record: three boolean flags and two strings, read and written by field name
 * instead of direct member access. The static descriptor table gives each field's tag, value kind
 * and XML placement, and the lookup keyed by XmlTag lets a caller find a descriptor by tag. The
 * caller then picks the setField overload that fits the descriptor's type: bool for the three
 * flags, object for the two strings. Values are read back through getBooleanField or
 * getObjectField.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;
namespace NFuseProtocol
{
    public sealed class TFarmZone : BaseXmlMessage, XmlMessage
    {
        public bool isPrimaryZone;

        public bool isBrokerZone;

        public bool isConnectorZone;

        public string ZoneUid;

        public string ZoneName;

        /// <summary>
        /// The three flags are placed as XML attributes and the two strings as text values; Fields
        /// exposes the descriptors in this order.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[5]
        {
            new FieldDescriptor("isPrimaryZone", FieldType.UM_BOOL, XmlType.UM_ATTRIBUTE),
            new FieldDescriptor("isBrokerZone", FieldType.UM_BOOL, XmlType.UM_ATTRIBUTE),
            new FieldDescriptor("isConnectorZone", FieldType.UM_BOOL, XmlType.UM_ATTRIBUTE),
            new FieldDescriptor("ZoneUid", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ZoneName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
        };

        public FieldDescriptor[] Fields => fields;

        /// <summary>
        /// Built once per type from fields. ToDictionary throws on a duplicate XmlTag, which would
        /// fail the type's static initialization, so every tag in the table must be unique.
        /// </summary>
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary((FieldDescriptor field) => field.XmlTag);

        public Dictionary<string, FieldDescriptor> FieldLookup => fieldLookup;

        /// <summary>
        /// Names are matched with ordinal, case-sensitive string equality. A null or unknown name,
        /// or the name of a string field, returns false and leaves the object unchanged.
        /// </summary>
        public bool setField(string fieldName, bool value)
        {
            if ("isPrimaryZone".Equals(fieldName))
            {
                isPrimaryZone = value;
                return true;
            }
            if ("isBrokerZone".Equals(fieldName))
            {
                isBrokerZone = value;
                return true;
            }
            if ("isConnectorZone".Equals(fieldName))
            {
                isConnectorZone = value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// No field of this type is an int, so every call returns false and nothing is stored.
        /// </summary>
        public bool setField(string fieldName, int value)
        {
            return false;
        }

        /// <summary>
        /// The cast throws InvalidCastException for a non-string value. Null passes the cast and
        /// clears the field.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
            if ("ZoneUid".Equals(fieldName))
            {
                ZoneUid = (string)value;
                return true;
            }
            if ("ZoneName".Equals(fieldName))
            {
                ZoneName = (string)value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike setField, which returns false, this throws ArgumentException for an unknown or
        /// null name.
        /// </summary>
        public bool getBooleanField(string fieldName)
        {
            if ("isPrimaryZone".Equals(fieldName))
            {
                return isPrimaryZone;
            }
            if ("isBrokerZone".Equals(fieldName))
            {
                return isBrokerZone;
            }
            if ("isConnectorZone".Equals(fieldName))
            {
                return isConnectorZone;
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// Always throws, because the type has no int or int-array fields.
        /// </summary>
        public int getIntField(string fieldName)
        {
            throw new ArgumentException();
        }

        public int[] getIntArrayField(string fieldName)
        {
            throw new ArgumentException();
        }

        /// <summary>
        /// Returns the stored string, which stays null until setField has assigned it.
        /// </summary>
        public object getObjectField(string fieldName)
        {
            if ("ZoneUid".Equals(fieldName))
            {
                return ZoneUid;
            }
            if ("ZoneName".Equals(fieldName))
            {
                return ZoneName;
            }
            throw new ArgumentException();
        }
    }
}
