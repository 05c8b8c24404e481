/*
 * Holds one CapabilityId element: a type attribute and the element's text in CapabilityId. Both
 * members are strings and are read and written by tag name through the Object setField overload
 * and getObjectField. The static descriptor table and its lookup are shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NFuseProtocol;
using com.obrotro.xml.rt;

//----------------------------------------------------------------
//
// CapabilityId
//
//----------------------------------------------------------------
namespace NFuseProtocol
{
    public sealed class TCapabilityId : BaseXmlMessage, XmlMessage
    {
        /*
         * members of this type 
         */
        public string type;
        public string CapabilityId;

        /*
         * XML metadata
         */
        private static readonly FieldDescriptor[] fields = {
            new FieldDescriptor("type", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
            new FieldDescriptor("CapabilityId", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE),
        };
        public FieldDescriptor[] Fields
        {
            get { return fields; }
        }
        
        /// <summary>
        /// Built once for the type. Duplicate XmlTag values would make ToDictionary throw at type
        /// initialization.
        /// </summary>
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
        public Dictionary<string, FieldDescriptor> FieldLookup
        {
            get { return fieldLookup; }
        }

        /*
         * default constructor
         */
        public TCapabilityId()
        {
        }

        /*
         * method to set a member of type System.Boolean.
         */
        public bool setField(string fieldName, Boolean value)
        {
            // No Boolean members exist, so every name returns false, and the Int32 overload below
            // behaves the same.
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
            // Checked in the same order as the descriptor table. A name matching neither branch,
            // such as "Type" with a capital letter, returns false.
            if ("type".Equals(fieldName))
            {
                this.type = (string)value;
                return true;
            }
            if ("CapabilityId".Equals(fieldName))
            {
                this.CapabilityId = (string)value;
                return true;
            }
            return false;
        }

        /*
         * methods to retrieve primitive member values
         */
        public bool getBooleanField(string fieldName)
        {
            // Always throws ArgumentException, as do the two Int32 getters below.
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
            if ("type".Equals(fieldName))
            {
                return type;
            }
            if ("CapabilityId".Equals(fieldName))
            {
                return CapabilityId;
            }
            // Unknown names throw here, while setField returns false for them.
            throw new System.ArgumentException();
        }
    }
}
