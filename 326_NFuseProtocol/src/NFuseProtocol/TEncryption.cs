/*
 * Pairs a boolean minimum attribute with the element's own text. Unlike the string-only types, its
 * bool member travels only through the bool overloads. setField(bool) and getBooleanField handle
 * minimum, while setField(object) and getObjectField handle Encryption. Each name therefore
 * belongs to exactly one overload pair.
 */
namespace NFuseProtocol {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public sealed class TEncryption : com.obrotro.xml.rt.BaseXmlMessage, com.obrotro.xml.rt.XmlMessage {
        public bool minimum;

        public string Encryption;

        /// <summary>
        /// minimum is the only UM_BOOL entry here, which decides which overload must be used for
        /// it.
        /// </summary>
        private static readonly com.obrotro.xml.rt.FieldDescriptor[] fields = new com.obrotro.xml.rt.FieldDescriptor[] {
                new com.obrotro.xml.rt.FieldDescriptor("minimum", com.obrotro.xml.rt.FieldType.UM_BOOL, com.obrotro.xml.rt.XmlType.UM_ATTRIBUTE),
                new com.obrotro.xml.rt.FieldDescriptor("Encryption", com.obrotro.xml.rt.FieldType.UM_STRING, com.obrotro.xml.rt.XmlType.UM_CURRENT_ELEMENT_VALUE)
            };

        public com.obrotro.xml.rt.FieldDescriptor[] Fields {
            get {
                return fields;
            }
        }

        /// <summary>
        /// Must remain below fields, because static initializers run in text order.
        /// </summary>
        private static readonly Dictionary<string, com.obrotro.xml.rt.FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public Dictionary<string, com.obrotro.xml.rt.FieldDescriptor> FieldLookup {
            get {
                return fieldLookup;
            }
        }

        /// <summary>
        /// Only "minimum" is accepted; Encryption sent as a bool returns false.
        /// </summary>
        public bool setField(string fieldName, bool value) {
            if ("minimum".Equals(fieldName)) {
                this.minimum = ((bool)(value));
                return true;
            }
            return false;
        }

        public bool setField(string fieldName, int value) {
            return false;
        }

        /// <summary>
        /// Passing "minimum" here returns false even with a boxed bool, because this overload tests
        /// only Encryption.
        /// </summary>
        public bool setField(string fieldName, object value) {
            if ("Encryption".Equals(fieldName)) {
                this.Encryption = ((string)(value));
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// getObjectField("minimum") throws, so the flag can only be read here; a never-set flag
        /// reads false, the bool default.
        /// </summary>
        public bool getBooleanField(string fieldName) {
            if ("minimum".Equals(fieldName)) {
                return this.minimum;
            }
            throw new ArgumentException();
        }
        
        public int getIntField(string fieldName) {
            throw new ArgumentException();
        }
        
        public int[] getIntArrayField(string fieldName) {
            throw new ArgumentException();
        }
        
        /// <summary>
        /// Any name but Encryption, including minimum, throws ArgumentException.
        /// </summary>
        public object getObjectField(string fieldName) {
            if ("Encryption".Equals(fieldName)) {
                return this.Encryption;
            }
            throw new ArgumentException();
        }
    }
}
