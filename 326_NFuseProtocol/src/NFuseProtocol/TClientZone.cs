/*
 * Holds a ClientZone element made of two child elements, ZoneUid and ZoneName, each carried as
 * text rather than as an attribute. Both are strings, so they are written through the Object
 * setField overload and read through getObjectField under the same names. The Boolean and Int32
 * paths match nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NFuseProtocol;
using com.obrotro.xml.rt;

//----------------------------------------------------------------
//
// ClientZone
//
//----------------------------------------------------------------
namespace NFuseProtocol
{
    public sealed class TClientZone : BaseXmlMessage, XmlMessage
    {
        /*
         * members of this type 
         */
        public String ZoneUid;
        public String ZoneName;

        /*
         * XML metadata
         */
        private static readonly FieldDescriptor[] fields = {
            new FieldDescriptor("ZoneUid", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ZoneName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
        };
        /// <summary>
        /// Returns the shared static array, not a copy.
        /// </summary>
        public FieldDescriptor[] Fields
        {
            get { return fields; }
        }
        
        /// <summary>
        /// Indexes the descriptors by XmlTag once per type, and ToDictionary throws if a tag
        /// repeats.
        /// </summary>
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
        public Dictionary<string, FieldDescriptor> FieldLookup
        {
            get { return fieldLookup; }
        }

        /*
         * default constructor
         */
        public TClientZone()
        {
        }

        /*
         * method to set a member of type System.Boolean.
         */
        public bool setField(string fieldName, Boolean value)
        {
            // No Boolean members exist, so this always returns false.
            return false;
        }

        /*
         * method to set a member of type System.Int32.
         */
        public bool setField(string fieldName, Int32 value)
        {
            return false;
        }


        /*
         * method to set a member of type System.Object.
         */
        public bool setField(string fieldName, Object value)
        {
            // A null value is stored without error, and any non-string value throws
            // InvalidCastException.
            if ("ZoneUid".Equals(fieldName))
            {
                this.ZoneUid = (String)value;
                return true;
            }
            if ("ZoneName".Equals(fieldName))
            {
                this.ZoneName = (String)value;
                return true;
            }
            return false;
        }

        /*
         * methods to retrieve primitive member values
         */
        public bool getBooleanField(string fieldName)
        {
            // Always throws, like the Int32 getters below.
            throw new System.ArgumentException();
        }
        public int getIntField(string fieldName)
        {
            throw new System.ArgumentException();
        }
        public int[] getIntArrayField(string fieldName)
        {
            throw new System.ArgumentException();
        }

        /*
         * method to retrieve a member of type System.Object.
         */
        public Object getObjectField(string fieldName)
        {
            if ("ZoneUid".Equals(fieldName))
            {
                return ZoneUid;
            }
            if ("ZoneName".Equals(fieldName))
            {
                return ZoneName;
            }
            // Names other than the two above throw ArgumentException.
            throw new System.ArgumentException();
        }
    }
}
