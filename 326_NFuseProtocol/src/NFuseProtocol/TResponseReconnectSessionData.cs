/*
 * Carries the result of a reconnect-session request: error details, remedy hints, application data
 * sets, a CRC string and a leasing status, filled one field at a time by name. The descriptor
 * table declares seven fields. Each of the two array fields takes one item per setField(object)
 * call, which passes the array by ref to ExtendArray. MPSError and AppDataSet are struct-typed
 * fields bound by element name. No field is boolean or int, so values come back out only through
 * getObjectField.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;
namespace NFuseProtocol
{
    public sealed class TResponseReconnectSessionData : BaseXmlMessage, XmlMessage
    {
        public string ErrorId;

        public string BrowserError;

        public TMPSError MPSError;

        public string[] RemedyHint;

        public TAppDataSet[] AppDataSet;

        public string CRC;

        public string LeasingStatus;

        /// <summary>
        /// MPSError and AppDataSet are structs placed by the current element name; the strings and
        /// RemedyHint are text values.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[7]
        {
            new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("BrowserError", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("RemedyHint", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("AppDataSet", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("CRC", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("LeasingStatus", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
        };

        public FieldDescriptor[] Fields => fields;

        /// <summary>
        /// ToDictionary throws on a duplicate XmlTag during static initialization, so every tag in
        /// the table must stay unique.
        /// </summary>
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary((FieldDescriptor field) => field.XmlTag);

        public Dictionary<string, FieldDescriptor> FieldLookup => fieldLookup;

        /// <summary>
        /// There are no boolean or int fields, so both of these overloads always return false and
        /// store nothing.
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
        /// A scalar name overwrites the stored value, so if the same element arrives twice the last
        /// value wins. The two array names pass the field by ref to ExtendArray with one cast item
        /// per call. A value of the wrong type makes the cast throw InvalidCastException before
        /// anything is stored; an unmatched name returns false.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
            if ("ErrorId".Equals(fieldName))
            {
                ErrorId = (string)value;
                return true;
            }
            if ("BrowserError".Equals(fieldName))
            {
                BrowserError = (string)value;
                return true;
            }
            if ("MPSError".Equals(fieldName))
            {
                MPSError = (TMPSError)value;
                return true;
            }
            if ("RemedyHint".Equals(fieldName))
            {
                ExtendArray(ref RemedyHint, (string)value);
                return true;
            }
            if ("AppDataSet".Equals(fieldName))
            {
                ExtendArray(ref AppDataSet, (TAppDataSet)value);
                return true;
            }
            if ("CRC".Equals(fieldName))
            {
                CRC = (string)value;
                return true;
            }
            if ("LeasingStatus".Equals(fieldName))
            {
                LeasingStatus = (string)value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// These three getters always throw ArgumentException, because no field of this type can be
        /// read as bool, int or int array.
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
        /// Returns the array references themselves, so a caller that changes an element changes
        /// this message. A field stays null until setField has been called for it. An unknown name
        /// throws rather than returning null.
        /// </summary>
        public object getObjectField(string fieldName)
        {
            if ("ErrorId".Equals(fieldName))
            {
                return ErrorId;
            }
            if ("BrowserError".Equals(fieldName))
            {
                return BrowserError;
            }
            if ("MPSError".Equals(fieldName))
            {
                return MPSError;
            }
            if ("RemedyHint".Equals(fieldName))
            {
                return RemedyHint;
            }
            if ("AppDataSet".Equals(fieldName))
            {
                return AppDataSet;
            }
            if ("CRC".Equals(fieldName))
            {
                return CRC;
            }
            if ("LeasingStatus".Equals(fieldName))
            {
                return LeasingStatus;
            }
            throw new ArgumentException();
        }
    }
}
