using System;
using System.Collections.Generic;
using System.Linq;

namespace NFuseProtocol
{
	using com.obrotro.xml.rt;
	
    /// <summary>
    /// Represents a scope element whose two lowercase-named fields are described as XML attributes
    /// and whose Scope field is described as the element's own value. All three fields are strings,
    /// set through setField(string, object) and read through getObjectField by exact name. The bool
    /// and int paths accept nothing.
    /// </summary>
    public sealed class TScope : BaseXmlMessage, XmlMessage
    {
        
        /// <summary>
        /// The lowercase name is significant, because setField and getObjectField compare against
        /// "traverse" case-sensitively.
        /// </summary>
        public string traverse;
        
        public string type;
        
        public string Scope;
        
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
        /// Only "traverse", "type" and "Scope" match, with exact casing. Anything else returns
        /// false, and a non-string value makes the cast throw.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
            if ("traverse".Equals(fieldName)) {
                this.traverse = ((string)(value));
                return true;
            }
            if ("type".Equals(fieldName)) {
                this.type = ((string)(value));
                return true;
            }
            if ("Scope".Equals(fieldName)) {
                this.Scope = ((string)(value));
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
        /// This mirrors setField, but throws ArgumentException for unknown or null names instead of
        /// returning false.
        /// </summary>
        public object getObjectField(string fieldName)
        {
            if ("traverse".Equals(fieldName)) {
                return this.traverse;
            }
            if ("type".Equals(fieldName)) {
                return this.type;
            }
            if ("Scope".Equals(fieldName)) {
                return this.Scope;
            }
            throw (new ArgumentException());
        }
        #endregion
        
        /// <summary>
        /// Two entries are tagged UM_ATTRIBUTE and one UM_CURRENT_ELEMENT_VALUE. That split is the
        /// only difference between the fields beyond their names.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[] {
                new FieldDescriptor("traverse", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
                new FieldDescriptor("type", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
                new FieldDescriptor("Scope", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)};


		/// <summary>
		/// Declared after fields because static initializers run in order. Duplicate XmlTag values
		/// would make ToDictionary throw.
		/// </summary>
		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);


    }
}
