/*
 * Holds one credentials record as public fields and describes them to an XML message runtime
 * through a static table of field descriptors, each giving a tag, a value kind and an XML
 * placement. A dictionary built from that table resolves a tag to its descriptor. setField and
 * getObjectField match the same tag strings onto the fields, so the table, the lookup and both
 * methods must name the same eight tags. Every member is a string or a message object, so only the
 * object overloads store or return anything. The descriptor table and the lookup are static and
 * shared by every instance.
 */
namespace NFuseProtocol {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public sealed class TCredentials : com.obrotro.xml.rt.BaseXmlMessage, com.obrotro.xml.rt.XmlMessage {
        public string LinkAuthenticated;

        /// <summary>
        /// Null on a new instance; each setField call with the tag "ID" hands over one TID, not a
        /// whole array.
        /// </summary>
        public TID[] ID;

        public string AnonymousUser;

        public string UserName;

        public TPassword Password;

        public TDomain Domain;

        public string AnonymousUserId;

        public string TenantId;

        /// <summary>
        /// Each XmlTag here must equal the string tested in setField and getObjectField. Tags must
        /// also be unique, because fieldLookup is built from them with ToDictionary.
        /// </summary>
        private static readonly com.obrotro.xml.rt.FieldDescriptor[] fields = new com.obrotro.xml.rt.FieldDescriptor[] {
                new com.obrotro.xml.rt.FieldDescriptor("LinkAuthenticated", com.obrotro.xml.rt.FieldType.UM_STRING, com.obrotro.xml.rt.XmlType.UM_TEXT_VALUE),
                new com.obrotro.xml.rt.FieldDescriptor("ID", com.obrotro.xml.rt.FieldType.UM_ARRAY_STRUCT, com.obrotro.xml.rt.XmlType.UM_CURRENT_ELEMENT_NAME),
                new com.obrotro.xml.rt.FieldDescriptor("AnonymousUser", com.obrotro.xml.rt.FieldType.UM_STRING, com.obrotro.xml.rt.XmlType.UM_TEXT_VALUE),
                new com.obrotro.xml.rt.FieldDescriptor("UserName", com.obrotro.xml.rt.FieldType.UM_STRING, com.obrotro.xml.rt.XmlType.UM_TEXT_VALUE),
                new com.obrotro.xml.rt.FieldDescriptor("Password", com.obrotro.xml.rt.FieldType.UM_STRUCT, com.obrotro.xml.rt.XmlType.UM_CURRENT_ELEMENT_NAME),
                new com.obrotro.xml.rt.FieldDescriptor("Domain", com.obrotro.xml.rt.FieldType.UM_STRUCT, com.obrotro.xml.rt.XmlType.UM_CURRENT_ELEMENT_NAME),
                new com.obrotro.xml.rt.FieldDescriptor("AnonymousUserId", com.obrotro.xml.rt.FieldType.UM_STRING, com.obrotro.xml.rt.XmlType.UM_TEXT_VALUE),
                new com.obrotro.xml.rt.FieldDescriptor("TenantId", com.obrotro.xml.rt.FieldType.UM_STRING, com.obrotro.xml.rt.XmlType.UM_TEXT_VALUE)
            };

        /// <summary>
        /// Returns the shared static array itself, not a copy, so a change made through it is seen
        /// by every instance.
        /// </summary>
        public com.obrotro.xml.rt.FieldDescriptor[] Fields {
            get {
                return fields;
            }
        }

        /// <summary>
        /// This must stay below fields: static initializers run in text order, so above it would
        /// read a null array and fail type initialization. A duplicate XmlTag makes ToDictionary
        /// throw ArgumentException, which surfaces as a TypeInitializationException on first use of
        /// the type.
        /// </summary>
        private static readonly Dictionary<string, com.obrotro.xml.rt.FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public Dictionary<string, com.obrotro.xml.rt.FieldDescriptor> FieldLookup {
            get {
                return fieldLookup;
            }
        }

        /// <summary>
        /// No field here is a bool, so any name is refused with false rather than an exception.
        /// </summary>
        public bool setField(string fieldName, bool value) {
            return false;
        }

        /// <summary>
        /// No int fields either; returns false for any name.
        /// </summary>
        public bool setField(string fieldName, int value) {
            return false;
        }

        /// <summary>
        /// Names are compared exactly and case-sensitively, so "userName" or a null name falls
        /// through to false. A value of the wrong runtime type throws InvalidCastException at the
        /// cast. A null value is stored as null in the string fields.
        /// </summary>
        public bool setField(string fieldName, object value) {
            if ("LinkAuthenticated".Equals(fieldName)) {
                this.LinkAuthenticated = ((string)(value));
                return true;
            }
            if ("ID".Equals(fieldName)) {
                // ID is passed by ref so the helper can replace the array itself; the cast is to a
                // single TID, so each call supplies one element.
                com.obrotro.xml.rt.BaseXmlMessage.ExtendArray<TID>(ref this.ID, ((TID)(value)));
                return true;
            }
            if ("AnonymousUser".Equals(fieldName)) {
                this.AnonymousUser = ((string)(value));
                return true;
            }
            if ("UserName".Equals(fieldName)) {
                this.UserName = ((string)(value));
                return true;
            }
            if ("Password".Equals(fieldName)) {
                this.Password = ((TPassword)(value));
                return true;
            }
            if ("Domain".Equals(fieldName)) {
                this.Domain = ((TDomain)(value));
                return true;
            }
            if ("AnonymousUserId".Equals(fieldName)) {
                this.AnonymousUserId = ((string)(value));
                return true;
            }
            if ("TenantId".Equals(fieldName)) {
                this.TenantId = ((string)(value));
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Throws for every name because there are no boolean fields; callers must read values
        /// through getObjectField.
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
        /// Returns the stored reference, so the ID array handed back is the live field and edits to
        /// it change this message. An unknown or null name throws ArgumentException here, while
        /// setField only returns false.
        /// </summary>
        public object getObjectField(string fieldName) {
            if ("LinkAuthenticated".Equals(fieldName)) {
                return this.LinkAuthenticated;
            }
            if ("ID".Equals(fieldName)) {
                return this.ID;
            }
            if ("AnonymousUser".Equals(fieldName)) {
                return this.AnonymousUser;
            }
            if ("UserName".Equals(fieldName)) {
                return this.UserName;
            }
            if ("Password".Equals(fieldName)) {
                return this.Password;
            }
            if ("Domain".Equals(fieldName)) {
                return this.Domain;
            }
            if ("AnonymousUserId".Equals(fieldName)) {
                return this.AnonymousUserId;
            }
            if ("TenantId".Equals(fieldName)) {
                return this.TenantId;
            }
            throw new ArgumentException();
        }
    }
}
