/*
 * Carries one DTLS entry as two attribute strings plus the element's own value, each listed in a
 * static descriptor table with a lookup keyed by tag. setField(object) and getObjectField map the
 * same three tag strings onto the fields. The bool and int overloads hold nothing here: the
 * setters refuse every name and the getters throw.
 */
namespace NFuseProtocol {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public sealed class TDTLS : com.obrotro.xml.rt.BaseXmlMessage, com.obrotro.xml.rt.XmlMessage {
        public string addresstype;

        public string protocol;

        public string DTLS;

        /// <summary>
        /// addresstype and protocol are marked UM_ATTRIBUTE and DTLS UM_CURRENT_ELEMENT_VALUE. The
        /// tags are case-sensitive and must match the literals tested below.
        /// </summary>
        private static readonly com.obrotro.xml.rt.FieldDescriptor[] fields = new com.obrotro.xml.rt.FieldDescriptor[] {
                new com.obrotro.xml.rt.FieldDescriptor("addresstype", com.obrotro.xml.rt.FieldType.UM_STRING, com.obrotro.xml.rt.XmlType.UM_ATTRIBUTE),
                new com.obrotro.xml.rt.FieldDescriptor("protocol", com.obrotro.xml.rt.FieldType.UM_STRING, com.obrotro.xml.rt.XmlType.UM_ATTRIBUTE),
                new com.obrotro.xml.rt.FieldDescriptor("DTLS", com.obrotro.xml.rt.FieldType.UM_STRING, com.obrotro.xml.rt.XmlType.UM_CURRENT_ELEMENT_VALUE)
            };

        public com.obrotro.xml.rt.FieldDescriptor[] Fields {
            get {
                return fields;
            }
        }

        /// <summary>
        /// Must follow fields, because static initializers run in text order; a repeated XmlTag
        /// would make ToDictionary throw during type initialization.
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

        public bool setField(string fieldName, int value) {
            return false;
        }

        /// <summary>
        /// A null or unmatched name returns false. A non-string value throws InvalidCastException
        /// instead of being refused.
        /// </summary>
        public bool setField(string fieldName, object value) {
            if ("addresstype".Equals(fieldName)) {
                this.addresstype = ((string)(value));
                return true;
            }
            if ("protocol".Equals(fieldName)) {
                this.protocol = ((string)(value));
                return true;
            }
            if ("DTLS".Equals(fieldName)) {
                this.DTLS = ((string)(value));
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
        /// Any name other than the three tags, null included, throws ArgumentException.
        /// </summary>
        public object getObjectField(string fieldName) {
            if ("addresstype".Equals(fieldName)) {
                return this.addresstype;
            }
            if ("protocol".Equals(fieldName)) {
                return this.protocol;
            }
            if ("DTLS".Equals(fieldName)) {
                return this.DTLS;
            }
            throw new ArgumentException();
        }
    }
}
