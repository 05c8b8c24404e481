/*
 * Holds one CGPAddress element: an addresstype attribute and the element's own text in CGPAddress.
 * Both members are strings, so values go in through the Object setField overload and come out
 * through getObjectField, both keyed by the same two tag names. The Boolean and Int32 paths accept
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NFuseProtocol;
using com.obrotro.xml.rt;

//----------------------------------------------------------------
//
// CGPAddress
//
//----------------------------------------------------------------
namespace NFuseProtocol
{
    public sealed class TCGPAddress : BaseXmlMessage, XmlMessage
    {
        /*
         * members of this type 
         */
        public String addresstype;
        public String CGPAddress;

        /*
         * XML metadata
         */
        private static readonly FieldDescriptor[] fields = {
            new FieldDescriptor("addresstype", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
            new FieldDescriptor("CGPAddress", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE),
        };
        public FieldDescriptor[] Fields
        {
            get { return fields; }
        }
        
        /// <summary>
        /// Indexes the descriptors by XmlTag once for the type. A repeated tag would make
        /// ToDictionary throw when the type initializes.
        /// </summary>
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
        public Dictionary<string, FieldDescriptor> FieldLookup
        {
            get { return fieldLookup; }
        }

        /*
         * default constructor
         */
        public TCGPAddress()
        {
        }

        /*
         * method to set a member of type System.Boolean.
         */
        public bool setField(string fieldName, Boolean value)
        {
            // Returns false for every name, which tells the caller the value was not stored.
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
            // A null value is stored without error, and a value of another type throws
            // InvalidCastException at the cast.
            if ("addresstype".Equals(fieldName))
            {
                this.addresstype = (String)value;
                return true;
            }
            if ("CGPAddress".Equals(fieldName))
            {
                this.CGPAddress = (String)value;
                return true;
            }
            return false;
        }

        /*
         * methods to retrieve primitive member values
         */
        public bool getBooleanField(string fieldName)
        {
            // Always throws because no member is Boolean or Int32, and the same holds for the two
            // getters below.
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
            if ("CGPAddress".Equals(fieldName))
            {
                return CGPAddress;
            }
            // Any other name, including null, throws ArgumentException.
            throw new System.ArgumentException();
        }
    }
}
