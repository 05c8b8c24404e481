/*
 * Represents a domain as a type attribute plus the element's own text, described by a static
 * descriptor table and a tag lookup. TCredentials stores one of these in its Domain field, so a
 * TDomain reaches it through setField(object). setField(object) and getObjectField are the only
 * accessors that touch the two strings.
 */
namespace NFuseProtocol {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public sealed class TDomain : com.obrotro.xml.rt.BaseXmlMessage, com.obrotro.xml.rt.XmlMessage {
        public string type;

        public string Domain;

        /// <summary>
        /// type is UM_ATTRIBUTE and Domain is UM_CURRENT_ELEMENT_VALUE. Both tags are
        /// case-sensitive and must match the literals below.
        /// </summary>
        private static readonly com.obrotro.xml.rt.FieldDescriptor[] fields = new com.obrotro.xml.rt.FieldDescriptor[] {
                new com.obrotro.xml.rt.FieldDescriptor("type", com.obrotro.xml.rt.FieldType.UM_STRING, com.obrotro.xml.rt.XmlType.UM_ATTRIBUTE),
                new com.obrotro.xml.rt.FieldDescriptor("Domain", com.obrotro.xml.rt.FieldType.UM_STRING, com.obrotro.xml.rt.XmlType.UM_CURRENT_ELEMENT_VALUE)
            };

        public com.obrotro.xml.rt.FieldDescriptor[] Fields {
            get {
                return fields;
            }
        }

        /// <summary>
        /// Declared after fields because static initializers run in order. A duplicate tag would
        /// throw during type initialization.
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
        /// The field named Domain is matched by the tag "Domain"; a name differing only in case,
        /// such as "domain", returns false. A non-string value throws InvalidCastException.
        /// </summary>
        public bool setField(string fieldName, object value) {
            if ("type".Equals(fieldName)) {
                this.type = ((string)(value));
                return true;
            }
            if ("Domain".Equals(fieldName)) {
                this.Domain = ((string)(value));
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
        /// Unknown or null names throw ArgumentException rather than returning null.
        /// </summary>
        public object getObjectField(string fieldName) {
            if ("type".Equals(fieldName)) {
                return this.type;
            }
            if ("Domain".Equals(fieldName)) {
                return this.Domain;
            }
            throw new ArgumentException();
        }
    }
}
