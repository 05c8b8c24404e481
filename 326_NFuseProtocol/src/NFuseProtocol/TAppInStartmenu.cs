/*
 * Holds one StartMenu element: a Boolean value attribute, a root attribute, and the element's own
 * text in AppInStartmenu. The static descriptor table names each member's XML form. The typed
 * setField overloads and getters move values in and out under those same names, with the Boolean
 * kept apart from the strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NFuseProtocol;
using com.obrotro.xml.rt;

//----------------------------------------------------------------
//
// StartMenu
//
//----------------------------------------------------------------
namespace NFuseProtocol
{
    public sealed class TAppInStartmenu : BaseXmlMessage, XmlMessage
    {
        /*
         * members of this type 
         */
        public Boolean value;
        public String root;
        public String AppInStartmenu;

        /*
         * XML metadata
         */
        private static readonly FieldDescriptor[] fields = {
            new FieldDescriptor("value", FieldType.UM_BOOL, XmlType.UM_ATTRIBUTE),
            new FieldDescriptor("root", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
            new FieldDescriptor("AppInStartmenu", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE),
        };
        public FieldDescriptor[] Fields
        {
            get { return fields; }
        }
        
        /// <summary>
        /// Built once for the type. ToDictionary throws during type initialization if two
        /// descriptors share an XmlTag.
        /// </summary>
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
        public Dictionary<string, FieldDescriptor> FieldLookup
        {
            get { return fieldLookup; }
        }

        /*
         * default constructor
         */
        public TAppInStartmenu()
        {
        }

        /*
         * method to set a member of type System.Boolean.
         */
        public bool setField(string fieldName, Boolean value)
        {
            // Only "value" is Boolean here. Any other name, or null, returns false so the caller
            // knows nothing was set.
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
            // Strings go through this Object overload. A non-string value throws
            // InvalidCastException at the cast, while null is stored as is. Passing "value" here
            // returns false because the Boolean is reached only by the Boolean overload.
            if ("root".Equals(fieldName))
            {
                this.root = (String)value;
                return true;
            }
            if ("AppInStartmenu".Equals(fieldName))
            {
                this.AppInStartmenu = (String)value;
                return true;
            }
            return false;
        }

        /*
         * methods to retrieve primitive member values
         */
        public bool getBooleanField(string fieldName)
        {
            // The Boolean member is read only through this getter, and getObjectField throws for
            // "value".
            if ("value".Equals(fieldName))
            {
                return value;
            }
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
            if ("root".Equals(fieldName))
            {
                return root;
            }
            if ("AppInStartmenu".Equals(fieldName))
            {
                return AppInStartmenu;
            }
            // Unknown names throw ArgumentException instead of returning null, so a null result
            // means the member itself is null.
            throw new System.ArgumentException();
        }
    }
}
