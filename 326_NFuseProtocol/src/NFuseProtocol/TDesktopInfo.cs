/*
 * Holds two text strings about a desktop, its assignment type and host name, behind the XmlMessage
 * interface. A static descriptor table and a tag lookup describe both fields. setField(object) and
 * getObjectField map the tags to them, and the bool and int accessors handle nothing.
 */
namespace NFuseProtocol {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    
    public sealed class TDesktopInfo : com.obrotro.xml.rt.BaseXmlMessage, com.obrotro.xml.rt.XmlMessage {
        public string DesktopAssignmentType;

        public string DesktopHostName;

        /// <summary>
        /// Both entries are UM_STRING with UM_TEXT_VALUE. Their tags must match the literals in
        /// setField and getObjectField exactly, case included.
        /// </summary>
        private static readonly com.obrotro.xml.rt.FieldDescriptor[] fields = new com.obrotro.xml.rt.FieldDescriptor[] {
                new com.obrotro.xml.rt.FieldDescriptor("DesktopAssignmentType", com.obrotro.xml.rt.FieldType.UM_STRING, com.obrotro.xml.rt.XmlType.UM_TEXT_VALUE),
                new com.obrotro.xml.rt.FieldDescriptor("DesktopHostName", com.obrotro.xml.rt.FieldType.UM_STRING, com.obrotro.xml.rt.XmlType.UM_TEXT_VALUE)
            };

        public com.obrotro.xml.rt.FieldDescriptor[] Fields {
            get {
                return fields;
            }
        }

        /// <summary>
        /// Depends on fields already being set, so it must stay below it in the class.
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
        /// Returns false for an unmatched or null name. A non-string value throws
        /// InvalidCastException from the cast. A null value clears the field.
        /// </summary>
        public bool setField(string fieldName, object value) {
            if ("DesktopAssignmentType".Equals(fieldName)) {
                this.DesktopAssignmentType = ((string)(value));
                return true;
            }
            if ("DesktopHostName".Equals(fieldName)) {
                this.DesktopHostName = ((string)(value));
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Throws for every name, since neither field is a boolean.
        /// </summary>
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
        /// Hands back the stored string; any other name throws ArgumentException.
        /// </summary>
        public object getObjectField(string fieldName) {
            if ("DesktopAssignmentType".Equals(fieldName)) {
                return this.DesktopAssignmentType;
            }
            if ("DesktopHostName".Equals(fieldName)) {
                return this.DesktopHostName;
            }
            throw new ArgumentException();
        }
    }
}
