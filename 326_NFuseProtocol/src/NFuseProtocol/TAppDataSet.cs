/*
 * Holds one AppDataSet message as plain fields and lets generic XML code reach them by tag name.
 * The static fields table gives each tag's value kind and XML form, and fieldLookup indexes that
 * table by tag. setField and getObjectField map the same seven names to members. Repeated AppData
 * and ClientCookie values go through BaseXmlMessage helpers, with the field passed by reference,
 * instead of being assigned over the field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NFuseProtocol;
using com.obrotro.xml.rt;

//----------------------------------------------------------------
//
// AppDataSet
//
//----------------------------------------------------------------
namespace NFuseProtocol
{
    public sealed class TAppDataSet : BaseXmlMessage, XmlMessage
    {
        /*
         * return the array of AppData read so far 
         */
        private TAppData[] AppData
        {
            get
            {
                // ToArray copies the list, so each read returns a fresh snapshot. Appending to
                // AppDataList later does not change an array already returned, and writing into
                // that array does not change the list.
                return AppDataList.ToArray();
            }
        }

        /*
         * members of this type 
         */
        public TScope Scope;
        /// <summary>
        /// Starts null, so getObjectField returns null for ClientCookie until a cookie is set.
        /// </summary>
        public TClientCookie[] ClientCookie;
        public String RadeLicenseType;
        public String ErrorId;
        public String BrowserError;
        public TMPSError MPSError;

        /**
         * The AppData list, accessible directly
         */
        public List<TAppData> AppDataList = new List<TAppData>(20);

        /*
         * XML metadata
         */
        private static readonly FieldDescriptor[] fields = {
            new FieldDescriptor("Scope", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("AppData", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("ClientCookie", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("RadeLicenseType", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("BrowserError", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
        };
        /// <summary>
        /// Returns the one static array shared by every instance, so editing its elements changes
        /// the metadata for all TAppDataSet objects.
        /// </summary>
        public FieldDescriptor[] Fields
        {
            get { return fields; }
        }

        /// <summary>
        /// Built once when the type initializes. ToDictionary throws if two descriptors share an
        /// XmlTag, so each tag in fields must be unique.
        /// </summary>
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
        public Dictionary<string, FieldDescriptor> FieldLookup
        {
            get { return fieldLookup; }
        }

        /*
         * default constructor
         */
        public TAppDataSet()
        {
        }

        /*
         * method to set a member of type System.Boolean.
         */
        public bool setField(string fieldName, Boolean value)
        {
            // No member here is Boolean, so every call returns false, meaning the name was not
            // handled.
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
            // Names are compared case-sensitively. A null fieldName matches no branch and returns
            // false. Each cast throws InvalidCastException for a value of the wrong type, but null
            // passes through.
            if ("Scope".Equals(fieldName))
            {
                this.Scope = (TScope)value;
                return true;
            }
            if ("AppData".Equals(fieldName))
            {
                // The list goes by reference to ExtendList together with the new item, rather than
                // being assigned over the field.
                BaseXmlMessage.ExtendList<TAppData>(ref this.AppDataList, (TAppData)value);
                return true;
            }
            if ("ClientCookie".Equals(fieldName))
            {
                // Same pattern on an array field that starts null, so ExtendArray receives a null
                // reference for the first cookie.
                BaseXmlMessage.ExtendArray<TClientCookie>(ref this.ClientCookie, (TClientCookie)value);
                return true;
            }
            if ("RadeLicenseType".Equals(fieldName))
            {
                this.RadeLicenseType = (String)value;
                return true;
            }
            if ("ErrorId".Equals(fieldName))
            {
                this.ErrorId = (String)value;
                return true;
            }
            if ("BrowserError".Equals(fieldName))
            {
                this.BrowserError = (String)value;
                return true;
            }
            if ("MPSError".Equals(fieldName))
            {
                this.MPSError = (TMPSError)value;
                return true;
            }
            return false;
        }

        /*
         * methods to retrieve primitive member values
         */
        public bool getBooleanField(string fieldName)
        {
            // Always throws because no member is Boolean, and the two int getters below do the
            // same.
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

            if ("Scope".Equals(fieldName))
            {
                return Scope;
            }
            if ("AppData".Equals(fieldName))
            {
                return AppData;
            }
            if ("ClientCookie".Equals(fieldName))
            {
                return ClientCookie;
            }
            if ("RadeLicenseType".Equals(fieldName))
            {
                return RadeLicenseType;
            }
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
            // Any name outside the seven above, including null, throws ArgumentException, whereas
            // setField returns false for the same input.
            throw new System.ArgumentException();
        }
    }
}
