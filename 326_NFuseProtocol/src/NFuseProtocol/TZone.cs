/*
 * Holds a zone id and zone name as two strings that a caller sets and reads by name, using the
 * static descriptor table and its XmlTag lookup. Only setField(object) and getObjectField act on
 * them; the other overloads return false or throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;
namespace NFuseProtocol
{
    public sealed class TZone : BaseXmlMessage, XmlMessage
    {
        public string ZoneUid;

        public string ZoneName;

        /// <summary>
        /// Both fields are strings placed as text values.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[2]
        {
            new FieldDescriptor("ZoneUid", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ZoneName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
        };

        public FieldDescriptor[] Fields => fields;

        /// <summary>
        /// Built once from fields. ToDictionary throws if the two descriptors ever share a tag.
        /// </summary>
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary((FieldDescriptor field) => field.XmlTag);

        public Dictionary<string, FieldDescriptor> FieldLookup => fieldLookup;

        /// <summary>
        /// Always returns false, like the int overload below, because both fields are strings.
        /// </summary>
        public bool setField(string fieldName, bool value)
        {
            return false;
        }

        public bool setField(string fieldName, int value)
        {
            return false;
        }

        /// <summary>
        /// A non-string value throws InvalidCastException at the cast; null clears the field, and
        /// any other name returns false.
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
        /// Always throws ArgumentException, as do the int and int-array getters.
        /// </summary>
        public bool getBooleanField(string fieldName)
        {
            throw new ArgumentException();
        }

        public int getIntField(string fieldName)
        {
            throw new ArgumentException();
        }

        public int[] getIntArrayField(string fieldName)
        {
            throw new ArgumentException();
        }

        /// <summary>
        /// An unknown name throws instead of returning null; a name that matches returns null if
        /// the field was never set.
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
