/*
 * Collects the details of one published item: lists of settings, content settings, icon strings
 * and file types, plus single icon, desktop and preference objects and two icon strings. A static
 * descriptor table names each member's tag, kind and XML placement, and a dictionary keyed by tag
 * resolves them. setField(object) fills the array members one element per call and overwrites the
 * single members. getObjectField returns whatever is currently stored. Nested members such as
 * DesktopInfo and VPrefer are themselves XmlMessage types, so each tag here names another message
 * object, not a text value.
 */
namespace NFuseProtocol {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    
    public sealed class TDetails : com.obrotro.xml.rt.BaseXmlMessage, com.obrotro.xml.rt.XmlMessage {
        /// <summary>
        /// The four array members are all null on a new instance and grow only through setField,
        /// one element per call.
        /// </summary>
        public TSettings[] Settings;

        public TContentSettings[] ContentSettings;

        /// <summary>
        /// An array of plain strings, unlike the other lists, which hold message objects.
        /// </summary>
        public string[] Icon;

        public TFileType[] FileType;

        public TIconInfo IconInfo;

        public string FullIconData;

        public string FullIconHash;

        public TDesktopInfo DesktopInfo;

        public TVPrefer VPrefer;

        /// <summary>
        /// Four entries are arrays: three are UM_ARRAY_STRUCT, and Icon is UM_ARRAY_STRING with
        /// UM_TEXT_VALUE. The tags must be unique and match the literals below, because
        /// ToDictionary and the name checks both depend on them.
        /// </summary>
        private static readonly com.obrotro.xml.rt.FieldDescriptor[] fields = new com.obrotro.xml.rt.FieldDescriptor[] {
                new com.obrotro.xml.rt.FieldDescriptor("Settings", com.obrotro.xml.rt.FieldType.UM_ARRAY_STRUCT, com.obrotro.xml.rt.XmlType.UM_CURRENT_ELEMENT_NAME),
                new com.obrotro.xml.rt.FieldDescriptor("ContentSettings", com.obrotro.xml.rt.FieldType.UM_ARRAY_STRUCT, com.obrotro.xml.rt.XmlType.UM_CURRENT_ELEMENT_NAME),
                new com.obrotro.xml.rt.FieldDescriptor("Icon", com.obrotro.xml.rt.FieldType.UM_ARRAY_STRING, com.obrotro.xml.rt.XmlType.UM_TEXT_VALUE),
                new com.obrotro.xml.rt.FieldDescriptor("FileType", com.obrotro.xml.rt.FieldType.UM_ARRAY_STRUCT, com.obrotro.xml.rt.XmlType.UM_CURRENT_ELEMENT_NAME),
                new com.obrotro.xml.rt.FieldDescriptor("IconInfo", com.obrotro.xml.rt.FieldType.UM_STRUCT, com.obrotro.xml.rt.XmlType.UM_CURRENT_ELEMENT_NAME),
                new com.obrotro.xml.rt.FieldDescriptor("FullIconData", com.obrotro.xml.rt.FieldType.UM_STRING, com.obrotro.xml.rt.XmlType.UM_TEXT_VALUE),
                new com.obrotro.xml.rt.FieldDescriptor("FullIconHash", com.obrotro.xml.rt.FieldType.UM_STRING, com.obrotro.xml.rt.XmlType.UM_TEXT_VALUE),
                new com.obrotro.xml.rt.FieldDescriptor("DesktopInfo", com.obrotro.xml.rt.FieldType.UM_STRUCT, com.obrotro.xml.rt.XmlType.UM_CURRENT_ELEMENT_NAME),
                new com.obrotro.xml.rt.FieldDescriptor("VPrefer", com.obrotro.xml.rt.FieldType.UM_STRUCT, com.obrotro.xml.rt.XmlType.UM_CURRENT_ELEMENT_NAME)
            };

        public com.obrotro.xml.rt.FieldDescriptor[] Fields {
            get {
                return fields;
            }
        }

        /// <summary>
        /// Must come after fields, since static initializers run in text order. A repeated tag
        /// throws ArgumentException, which surfaces as a type initialization failure.
        /// </summary>
        private static readonly Dictionary<string, com.obrotro.xml.rt.FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public Dictionary<string, com.obrotro.xml.rt.FieldDescriptor> FieldLookup {
            get {
                return fieldLookup;
            }
        }

        /// <summary>
        /// No bool or int members exist here, so both of these overloads return false for any name.
        /// </summary>
        public bool setField(string fieldName, bool value) {
            return false;
        }

        public bool setField(string fieldName, int value) {
            return false;
        }

        /// <summary>
        /// For an array tag, the value is cast to one element and passed with the array by ref, so
        /// the helper can replace the array. A single member is simply overwritten, so a second
        /// "IconInfo" replaces the first. An unknown or null name returns false, and a value of the
        /// wrong type throws InvalidCastException.
        /// </summary>
        public bool setField(string fieldName, object value) {
            if ("Settings".Equals(fieldName)) {
                com.obrotro.xml.rt.BaseXmlMessage.ExtendArray<TSettings>(ref this.Settings, ((TSettings)(value)));
                return true;
            }
            if ("ContentSettings".Equals(fieldName)) {
                com.obrotro.xml.rt.BaseXmlMessage.ExtendArray<TContentSettings>(ref this.ContentSettings, ((TContentSettings)(value)));
                return true;
            }
            if ("Icon".Equals(fieldName)) {
                // Icon takes one string per call, so a string[] passed here fails the cast.
                com.obrotro.xml.rt.BaseXmlMessage.ExtendArray<string>(ref this.Icon, ((string)(value)));
                return true;
            }
            if ("FileType".Equals(fieldName)) {
                com.obrotro.xml.rt.BaseXmlMessage.ExtendArray<TFileType>(ref this.FileType, ((TFileType)(value)));
                return true;
            }
            if ("IconInfo".Equals(fieldName)) {
                this.IconInfo = ((TIconInfo)(value));
                return true;
            }
            if ("FullIconData".Equals(fieldName)) {
                this.FullIconData = ((string)(value));
                return true;
            }
            if ("FullIconHash".Equals(fieldName)) {
                this.FullIconHash = ((string)(value));
                return true;
            }
            if ("DesktopInfo".Equals(fieldName)) {
                this.DesktopInfo = ((TDesktopInfo)(value));
                return true;
            }
            if ("VPrefer".Equals(fieldName)) {
                this.VPrefer = ((TVPrefer)(value));
                return true;
            }
            return false;
        }
        
        public bool getBooleanField(string fieldName) {
            throw new ArgumentException();
        }
        
        public int getIntField(string fieldName) {
            throw new ArgumentException();
        }
        
        public int[] getIntArrayField(string fieldName) {
            throw new ArgumentException();
        }
        
        /// <summary>
        /// Array members come back as the live arrays, not copies, and are null if never set. An
        /// unknown or null name throws ArgumentException.
        /// </summary>
        public object getObjectField(string fieldName) {
            if ("Settings".Equals(fieldName)) {
                return this.Settings;
            }
            if ("ContentSettings".Equals(fieldName)) {
                return this.ContentSettings;
            }
            if ("Icon".Equals(fieldName)) {
                return this.Icon;
            }
            if ("FileType".Equals(fieldName)) {
                return this.FileType;
            }
            if ("IconInfo".Equals(fieldName)) {
                return this.IconInfo;
            }
            if ("FullIconData".Equals(fieldName)) {
                return this.FullIconData;
            }
            if ("FullIconHash".Equals(fieldName)) {
                return this.FullIconHash;
            }
            if ("DesktopInfo".Equals(fieldName)) {
                return this.DesktopInfo;
            }
            if ("VPrefer".Equals(fieldName)) {
                return this.VPrefer;
            }
            throw new ArgumentException();
        }
    }
}
