/*
 * Describes a requested icon as three attribute strings, size, bpp and format, plus the element's
 * own text, with a static descriptor table and a lookup keyed by tag. setField(object) and
 * getObjectField translate between those tags and the fields. Numbers such as size and bpp are
 * kept as the text they arrive in. setField(int) accepts nothing, so no parsing or range check
 * happens here and any string is stored.
 */
namespace NFuseProtocol {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    
    public sealed class TDesiredIconData : com.obrotro.xml.rt.BaseXmlMessage, com.obrotro.xml.rt.XmlMessage {
        public string size;

        public string bpp;

        public string format;

        public string DesiredIconData;

        /// <summary>
        /// The first three entries are UM_ATTRIBUTE and DesiredIconData is
        /// UM_CURRENT_ELEMENT_VALUE. All four are UM_STRING, which is why only the object overloads
        /// handle them.
        /// </summary>
        private static readonly com.obrotro.xml.rt.FieldDescriptor[] fields = new com.obrotro.xml.rt.FieldDescriptor[] {
                new com.obrotro.xml.rt.FieldDescriptor("size", com.obrotro.xml.rt.FieldType.UM_STRING, com.obrotro.xml.rt.XmlType.UM_ATTRIBUTE),
                new com.obrotro.xml.rt.FieldDescriptor("bpp", com.obrotro.xml.rt.FieldType.UM_STRING, com.obrotro.xml.rt.XmlType.UM_ATTRIBUTE),
                new com.obrotro.xml.rt.FieldDescriptor("format", com.obrotro.xml.rt.FieldType.UM_STRING, com.obrotro.xml.rt.XmlType.UM_ATTRIBUTE),
                new com.obrotro.xml.rt.FieldDescriptor("DesiredIconData", com.obrotro.xml.rt.FieldType.UM_STRING, com.obrotro.xml.rt.XmlType.UM_CURRENT_ELEMENT_VALUE)
            };

        public com.obrotro.xml.rt.FieldDescriptor[] Fields {
            get {
                return fields;
            }
        }

        /// <summary>
        /// Must stay after fields: static initializers run in text order, and a duplicate XmlTag
        /// would make ToDictionary throw when the type is first used.
        /// </summary>
        private static readonly Dictionary<string, com.obrotro.xml.rt.FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public Dictionary<string, com.obrotro.xml.rt.FieldDescriptor> FieldLookup {
            get {
                return fieldLookup;
            }
        }

        public bool setField(string fieldName, bool value) {
            return false;
        }

        /// <summary>
        /// Refuses every name, including size and bpp. An int for those must be passed as a string
        /// through setField(object), or it is not stored.
        /// </summary>
        public bool setField(string fieldName, int value) {
            return false;
        }

        /// <summary>
        /// Compares names exactly and case-sensitively; an unknown or null name returns false. A
        /// non-string value throws InvalidCastException, for example a boxed int 32 sent for bpp.
        /// </summary>
        public bool setField(string fieldName, object value) {
            if ("size".Equals(fieldName)) {
                this.size = ((string)(value));
                return true;
            }
            if ("bpp".Equals(fieldName)) {
                this.bpp = ((string)(value));
                return true;
            }
            if ("format".Equals(fieldName)) {
                this.format = ((string)(value));
                return true;
            }
            if ("DesiredIconData".Equals(fieldName)) {
                this.DesiredIconData = ((string)(value));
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
        /// An unknown or null name throws ArgumentException, unlike setField, which returns false.
        /// </summary>
        public object getObjectField(string fieldName) {
            if ("size".Equals(fieldName)) {
                return this.size;
            }
            if ("bpp".Equals(fieldName)) {
                return this.bpp;
            }
            if ("format".Equals(fieldName)) {
                return this.format;
            }
            if ("DesiredIconData".Equals(fieldName)) {
                return this.DesiredIconData;
            }
            throw new ArgumentException();
        }
    }
}
