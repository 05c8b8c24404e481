/*
 * Carries the result of a server-farm request: error details, remedy hints, farm entries, farm
 * zones and a leasing status, filled one field at a time by name. The descriptor table declares
 * seven fields. Three of them are arrays (RemedyHint, ServerFarmData and FarmZone), and each
 * matching setField(object) call passes one cast item with the array, by ref, to ExtendArray. The
 * FarmZone items are TFarmZone records, which are filled through the same by-name interface. No
 * field is boolean or int, so values are read only through getObjectField.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;
namespace NFuseProtocol
{
    public sealed class TResponseServerFarmData : BaseXmlMessage, XmlMessage
    {
        public string ErrorId;

        public string BrowserError;

        public TMPSError MPSError;

        public string[] RemedyHint;

        public TServerFarmData[] ServerFarmData;

        public TFarmZone[] FarmZone;

        public string LeasingStatus;

        /// <summary>
        /// The two struct arrays and MPSError are bound by the current element name; the strings
        /// and RemedyHint are text values.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[7]
        {
            new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("BrowserError", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("RemedyHint", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ServerFarmData", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("FarmZone", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("LeasingStatus", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
        };

        public FieldDescriptor[] Fields => fields;

        /// <summary>
        /// Built once from fields and keyed by XmlTag; ToDictionary throws if two descriptors share
        /// a tag, which would break static initialization.
        /// </summary>
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary((FieldDescriptor field) => field.XmlTag);

        public Dictionary<string, FieldDescriptor> FieldLookup => fieldLookup;

        /// <summary>
        /// Both non-object overloads always return false, because the type has no boolean or int
        /// fields.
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
        /// Scalar names overwrite, so the last value set wins. ServerFarmData and FarmZone each
        /// take one item per call, cast to TServerFarmData or TFarmZone, so an item of the other
        /// type throws InvalidCastException. An unmatched name returns false.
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
            if ("ServerFarmData".Equals(fieldName))
            {
                ExtendArray(ref ServerFarmData, (TServerFarmData)value);
                return true;
            }
            if ("FarmZone".Equals(fieldName))
            {
                ExtendArray(ref FarmZone, (TFarmZone)value);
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
        /// Always throws ArgumentException, as do the int and int-array getters; no field of this
        /// type has those types.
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
        /// The three arrays are returned by reference, not copied, and each is null until its first
        /// setField call. An unknown name throws ArgumentException.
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
            if ("ServerFarmData".Equals(fieldName))
            {
                return ServerFarmData;
            }
            if ("FarmZone".Equals(fieldName))
            {
                return FarmZone;
            }
            if ("LeasingStatus".Equals(fieldName))
            {
                return LeasingStatus;
            }
            throw new ArgumentException();
        }
    }
}
