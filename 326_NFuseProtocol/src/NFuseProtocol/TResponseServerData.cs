/*
 * Carries the result of a server-data request: error details, remedy hints, a list of server
 * entries and a leasing status, filled one field at a time by name. The descriptor table declares
 * six fields. RemedyHint and ServerData are arrays: each setField(object) call for them hands one
 * item and the array, by ref, to ExtendArray. The other fields are simply overwritten. No field is
 * boolean or int, so reads go only through getObjectField, and the other getters throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;
namespace NFuseProtocol
{
    public sealed class TResponseServerData : BaseXmlMessage, XmlMessage
    {
        public string ErrorId;

        public string BrowserError;

        public TMPSError MPSError;

        public string[] RemedyHint;

        public TServerData[] ServerData;

        public string LeasingStatus;

        /// <summary>
        /// ServerData and MPSError are struct types bound by the current element name; everything
        /// else is a text value.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[6]
        {
            new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("BrowserError", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("RemedyHint", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ServerData", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("LeasingStatus", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
        };

        public FieldDescriptor[] Fields => fields;

        /// <summary>
        /// Keyed by XmlTag and built once per type; a repeated tag makes ToDictionary throw and
        /// fails static initialization.
        /// </summary>
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary((FieldDescriptor field) => field.XmlTag);

        public Dictionary<string, FieldDescriptor> FieldLookup => fieldLookup;

        /// <summary>
        /// Both overloads always return false, because this type has no boolean or int fields.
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
        /// For example, setField("ServerData", item) casts item to TServerData and passes it with
        /// the ServerData array to ExtendArray. A string there throws InvalidCastException instead.
        /// An unmatched name returns false with nothing stored.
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
            if ("ServerData".Equals(fieldName))
            {
                ExtendArray(ref ServerData, (TServerData)value);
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
        /// Always throws ArgumentException; the same holds for the int and int-array getters below.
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
        /// Array fields are returned by reference and are null until the first matching setField
        /// call. An unmatched name throws ArgumentException.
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
            if ("ServerData".Equals(fieldName))
            {
                return ServerData;
            }
            if ("LeasingStatus".Equals(fieldName))
            {
                return LeasingStatus;
            }
            throw new ArgumentException();
        }
    }
}
