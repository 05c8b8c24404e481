/*
 * Wraps a single string attribute named value in the XmlMessage shape, with a one-entry descriptor
 * table and a lookup keyed by its tag; only setField(object) and getObjectField reach it.
 */
namespace NFuseProtocol {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public sealed class TDataType : com.obrotro.xml.rt.BaseXmlMessage, com.obrotro.xml.rt.XmlMessage {
        public string value;

        private static readonly com.obrotro.xml.rt.FieldDescriptor[] fields = new com.obrotro.xml.rt.FieldDescriptor[] {
                new com.obrotro.xml.rt.FieldDescriptor("value", com.obrotro.xml.rt.FieldType.UM_STRING, com.obrotro.xml.rt.XmlType.UM_ATTRIBUTE)
            };

        public com.obrotro.xml.rt.FieldDescriptor[] Fields {
            get {
                return fields;
            }
        }

        /// <summary>
        /// Must be declared after fields, since static initializers run top to bottom.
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
        /// The parameter named value hides the field of the same name inside this method.
        /// </summary>
        public bool setField(string fieldName, object value) {
            if ("value".Equals(fieldName)) {
                // The this. qualifier is what makes the assignment reach the field; without it,
                // the line would assign the parameter to itself and the field would stay null.
                this.value = ((string)(value));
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
        /// Returns the field through this.value; any other name, including null, throws
        /// ArgumentException.
        /// </summary>
        public object getObjectField(string fieldName) {
            if ("value".Equals(fieldName)) {
                return this.value;
            }
            throw new ArgumentException();
        }
    }
}
