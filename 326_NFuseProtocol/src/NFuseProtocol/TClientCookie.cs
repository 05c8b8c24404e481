/*
 * Holds one ClientCookie element: name and target attributes plus the cookie text in the
 * ClientCookie member. TAppDataSet keeps these objects in its ClientCookie array, adding each one
 * through ExtendArray. All three members are strings and are handled only through the Object
 * setField overload and getObjectField. The Boolean and Int32 paths match no name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NFuseProtocol;
using com.obrotro.xml.rt;

//----------------------------------------------------------------
//
// ClientCookie
//
//----------------------------------------------------------------
namespace NFuseProtocol
{
    public sealed class TClientCookie : BaseXmlMessage, XmlMessage
    {
        /*
         * members of this type 
         */
        public String name;
        public String target;
        public String ClientCookie;

        /*
         * XML metadata
         */
        private static readonly FieldDescriptor[] fields = {
            new FieldDescriptor("name", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
            new FieldDescriptor("target", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
            new FieldDescriptor("ClientCookie", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE),
        };
        public FieldDescriptor[] Fields
        {
            get { return fields; }
        }
        
        /// <summary>
        /// Built once for the type. A duplicate XmlTag in fields would make ToDictionary throw
        /// during type initialization.
        /// </summary>
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
        public Dictionary<string, FieldDescriptor> FieldLookup
        {
            get { return fieldLookup; }
        }

        /*
         * default constructor
         */
        public TClientCookie()
        {
        }

        /*
         * method to set a member of type System.Boolean.
         */
        public bool setField(string fieldName, Boolean value)
        {
            // No Boolean member exists, so every call returns false.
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
            // Names are compared case-sensitively. A null value is stored as is, while a
            // non-string value throws InvalidCastException at the cast.
            if ("name".Equals(fieldName))
            {
                this.name = (String)value;
                return true;
            }
            if ("target".Equals(fieldName))
            {
                this.target = (String)value;
                return true;
            }
            if ("ClientCookie".Equals(fieldName))
            {
                this.ClientCookie = (String)value;
                return true;
            }
            return false;
        }

        /*
         * methods to retrieve primitive member values
         */
        public bool getBooleanField(string fieldName)
        {
            // Always throws, and the two Int32 getters below do the same.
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
            if ("name".Equals(fieldName))
            {
                return name;
            }
            if ("target".Equals(fieldName))
            {
                return target;
            }
            if ("ClientCookie".Equals(fieldName))
            {
                return ClientCookie;
            }
            // Unmatched names throw ArgumentException rather than returning null.
            throw new System.ArgumentException();
        }
    }
}
