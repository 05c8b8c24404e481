/*
 * Holds one CGP element: addresstype and protocol attributes plus the element's text in the CGP
 * member. All three members are strings, so only the Object overload of setField and
 * getObjectField handle them, and the Boolean and Int32 paths reject every name. The static
 * descriptor table and its tag index are shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NFuseProtocol;
using com.obrotro.xml.rt;

//----------------------------------------------------------------
//
// CGP
//
//----------------------------------------------------------------
namespace NFuseProtocol
{
    public sealed class TCGP : BaseXmlMessage, XmlMessage
    {
        /*
         * members of this type 
         */
        public String addresstype;
        public String protocol;
        public String CGP;

        /*
         * XML metadata
         */
        private static readonly FieldDescriptor[] fields = {
            new FieldDescriptor("addresstype", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
            new FieldDescriptor("protocol", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
            new FieldDescriptor("CGP", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE),
        };
        /// <summary>
        /// Returns the shared static array itself, not a copy.
        /// </summary>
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
        public TCGP()
        {
        }

        /*
         * method to set a member of type System.Boolean.
         */
        public bool setField(string fieldName, Boolean value)
        {
            // No Boolean members exist, so every call returns false.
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
            // Matching is case-sensitive, so "Protocol" falls through to false. A non-string value
            // throws InvalidCastException at the cast.
            if ("addresstype".Equals(fieldName))
            {
                this.addresstype = (String)value;
                return true;
            }
            if ("protocol".Equals(fieldName))
            {
                this.protocol = (String)value;
                return true;
            }
            if ("CGP".Equals(fieldName))
            {
                this.CGP = (String)value;
                return true;
            }
            return false;
        }

        /*
         * methods to retrieve primitive member values
         */
        public bool getBooleanField(string fieldName)
        {
            // Always throws because this type has no Boolean or Int32 members, and the next two
            // getters do the same.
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
            if ("addresstype".Equals(fieldName))
            {
                return addresstype;
            }
            if ("protocol".Equals(fieldName))
            {
                return protocol;
            }
            if ("CGP".Equals(fieldName))
            {
                return CGP;
            }
            // Names outside the three branches above throw ArgumentException, whereas setField
            // returns false for the same input.
            throw new System.ArgumentException();
        }
    }
}
