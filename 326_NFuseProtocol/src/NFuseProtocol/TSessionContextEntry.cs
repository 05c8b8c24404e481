using System;
using System.Collections.Generic;
using System.Linq;

namespace NFuseProtocol
{
	using com.obrotro.xml.rt;
	
    /// <summary>
    /// Represents one named session context value, with a name attribute and a text value held in a
    /// field that shares the class's element name. Both are strings that generic code sets and
    /// reads by exact name. TSessionContext holds these as an array under the same name
    /// "SessionContextEntry", so what that name refers to depends on which object receives the
    /// call.
    /// </summary>
    public sealed class TSessionContextEntry : BaseXmlMessage, XmlMessage
    {
        
        public string name;
        
        /// <summary>
        /// On this class the name means the entry's own string value. On TSessionContext the same
        /// name means the array of entries.
        /// </summary>
        public string SessionContextEntry;
        
        #region XmlMessage Members
        
        public FieldDescriptor[] Fields
        {
            get { return fields; }
        }
        
        public Dictionary<string, FieldDescriptor> FieldLookup
        {
            get { return fieldLookup; }
        }
        
        public bool setField(string fieldName, bool value)
        {
            return false;
        }
        
        public bool setField(string fieldName, int value)
        {
            return false;
        }
        
        /// <summary>
        /// This matches "name" and "SessionContextEntry" exactly. Other names return false, and
        /// non-string values throw on the cast.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
            if ("name".Equals(fieldName)) {
                this.name = ((string)(value));
                return true;
            }
            if ("SessionContextEntry".Equals(fieldName)) {
                this.SessionContextEntry = ((string)(value));
                return true;
            }
            return false;
        }
        
        public bool getBooleanField(string fieldName)
        {
            throw (new ArgumentException());
        }
        
        public int getIntField(string fieldName)
        {
            throw (new ArgumentException());
        }
        
        public int[] getIntArrayField(string fieldName)
        {
            throw (new ArgumentException());
        }
        
        /// <summary>
        /// Unknown or null names throw ArgumentException rather than returning a flag.
        /// </summary>
        public object getObjectField(string fieldName)
        {
            if ("name".Equals(fieldName)) {
                return this.name;
            }
            if ("SessionContextEntry".Equals(fieldName)) {
                return this.SessionContextEntry;
            }
            throw (new ArgumentException());
        }
        #endregion
        
        /// <summary>
        /// One entry is tagged as an attribute and the other as the current element's value.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[] {
                new FieldDescriptor("name", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
                new FieldDescriptor("SessionContextEntry", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)};


		/// <summary>
		/// This must remain below fields because static initializers run in order. Duplicate XmlTag
		/// values would make ToDictionary throw.
		/// </summary>
		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);


    }
}
