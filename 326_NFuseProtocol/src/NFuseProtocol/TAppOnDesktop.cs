using System;
using System.Collections.Generic;
using System.Linq;
using NFuseProtocol;
using com.obrotro.xml.rt;

//----------------------------------------------------------------
//
// AppOnDesktop
//
//----------------------------------------------------------------
namespace NFuseProtocol
{
    /// <summary>
    /// Element with only the value attribute and no content of its own.
    /// </summary>
    public sealed class TAppOnDesktop : BaseXmlMessage, XmlMessage
    {
        /*
         * members of this type 
         */
        public Boolean value;

        /*
         * XML metadata
         */
        private static readonly FieldDescriptor[] fields = {
            new FieldDescriptor("value", FieldType.UM_BOOL, XmlType.UM_ATTRIBUTE),
        };
        public FieldDescriptor[] Fields
        {
            get { return fields; }
        }
        
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
        public Dictionary<string, FieldDescriptor> FieldLookup
        {
            get { return fieldLookup; }
        }

        /*
         * default constructor
         */
        public TAppOnDesktop()
        {
        }

        /*
         * method to set a member of type System.Boolean.
         */
        public bool setField(string fieldName, Boolean value)
        {
            // The only settable member. A name that does not match exactly, including a different
            // case, returns false.
            if ("value".Equals(fieldName))
            {
                this.value = value;
                return true;
            }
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
            // This type has no object members, so every name is refused here.
            return false;
        }

        /*
         * methods to retrieve primitive member values
         */
        public bool getBooleanField(string fieldName)
        {
            if ("value".Equals(fieldName))
            {
                return value;
            }
            // The match is ordinal and case-sensitive, so "Value" throws.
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
            // Every name throws, even "value", which must be read with getBooleanField.
            throw new System.ArgumentException();
        }
    }
}
