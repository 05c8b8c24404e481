/*
 * Holds a ContentSettings element: the appisdisabled attribute, text children for folder,
 * description, content address and remote access, nested AppOnDesktop and AppInStartmenu elements,
 * and a repeated NamedValue list. The two Boolean members are handled only by the Boolean setField
 * overload and getBooleanField. Strings and nested types go through the Object overload and
 * getObjectField. Asking the wrong path for a name returns false or throws. NamedValue entries
 * pass through BaseXmlMessage.ExtendArray with the field by reference instead of being assigned
 * over it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NFuseProtocol;
using com.obrotro.xml.rt;

//----------------------------------------------------------------
//
// ContentSettings
//
//----------------------------------------------------------------
namespace NFuseProtocol
{
    public sealed class TContentSettings : BaseXmlMessage, XmlMessage
    {
        /*
         * members of this type 
         */
        public Boolean appisdisabled;
        public String Folder;
        public String Description;
        public String ContentAddress;
        public TAppOnDesktop AppOnDesktop;
        public TAppInStartmenu AppInStartmenu;
        /// <summary>
        /// Starts null, so getObjectField returns null for NamedValue until something assigns it.
        /// </summary>
        public TNamedValue[] NamedValue;
        /// <summary>
        /// Although it is carried as element text, this is a Boolean, so it is set through the
        /// Boolean overload and not with a string.
        /// </summary>
        public Boolean RemoteAccessEnabled;

        /*
         * XML metadata
         */
        private static readonly FieldDescriptor[] fields = {
            new FieldDescriptor("appisdisabled", FieldType.UM_BOOL, XmlType.UM_ATTRIBUTE),
            new FieldDescriptor("Folder", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("Description", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ContentAddress", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("AppOnDesktop", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("AppInStartmenu", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("NamedValue", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("RemoteAccessEnabled", FieldType.UM_BOOL, XmlType.UM_TEXT_VALUE),
        };
        public FieldDescriptor[] Fields
        {
            get { return fields; }
        }
        
        /// <summary>
        /// Built once per type. ToDictionary throws during type initialization if two descriptors
        /// share an XmlTag.
        /// </summary>
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
        public Dictionary<string, FieldDescriptor> FieldLookup
        {
            get { return fieldLookup; }
        }

        /*
         * default constructor
         */
        public TContentSettings()
        {
        }

        /*
         * method to set a member of type System.Boolean.
         */
        public bool setField(string fieldName, Boolean value)
        {
            // Only the two Boolean members match here. "Folder" or any other name returns false
            // and leaves every member unchanged.
            if ("appisdisabled".Equals(fieldName))
            {
                this.appisdisabled = value;
                return true;
            }
            if ("RemoteAccessEnabled".Equals(fieldName))
            {
                this.RemoteAccessEnabled = value;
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
            // Passing "appisdisabled" or "RemoteAccessEnabled" here returns false, since Booleans
            // go through the other overload. A value of the wrong type throws InvalidCastException
            // at its cast.
            if ("Folder".Equals(fieldName))
            {
                this.Folder = (String)value;
                return true;
            }
            if ("Description".Equals(fieldName))
            {
                this.Description = (String)value;
                return true;
            }
            if ("ContentAddress".Equals(fieldName))
            {
                this.ContentAddress = (String)value;
                return true;
            }
            if ("AppOnDesktop".Equals(fieldName))
            {
                this.AppOnDesktop = (TAppOnDesktop)value;
                return true;
            }
            if ("AppInStartmenu".Equals(fieldName))
            {
                this.AppInStartmenu = (TAppInStartmenu)value;
                return true;
            }
            if ("NamedValue".Equals(fieldName))
            {
                // The array is passed by reference with the new entry, so a NamedValue element
                // goes to ExtendArray rather than replacing the field. On the first entry the
                // array is still null.
                BaseXmlMessage.ExtendArray<TNamedValue>(ref this.NamedValue, (TNamedValue)value);
                return true;
            }
            return false;
        }

        /*
         * methods to retrieve primitive member values
         */
        public bool getBooleanField(string fieldName)
        {
            // Reads the two Boolean members, and getObjectField throws for both names.
            if ("appisdisabled".Equals(fieldName))
            {
                return appisdisabled;
            }
            if ("RemoteAccessEnabled".Equals(fieldName))
            {
                return RemoteAccessEnabled;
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
            if ("Folder".Equals(fieldName))
            {
                return Folder;
            }
            if ("Description".Equals(fieldName))
            {
                return Description;
            }
            if ("ContentAddress".Equals(fieldName))
            {
                return ContentAddress;
            }
            if ("AppOnDesktop".Equals(fieldName))
            {
                return AppOnDesktop;
            }
            if ("AppInStartmenu".Equals(fieldName))
            {
                return AppInStartmenu;
            }
            if ("NamedValue".Equals(fieldName))
            {
                return NamedValue;
            }
            // Any name not listed, including the two Boolean members, throws ArgumentException.
            throw new System.ArgumentException();
        }
    }
}
