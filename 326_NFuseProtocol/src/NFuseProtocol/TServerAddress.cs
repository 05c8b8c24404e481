using System;
using System.Collections.Generic;
using System.Linq;

namespace NFuseProtocol
{
	using com.obrotro.xml.rt;
	
    /// <summary>
    /// Represents a server address element in which addresstype and protocol are described as
    /// attributes and ServerAddress as the element's own value. Generic code fills the three string
    /// fields with setField(string, object) and reads them with getObjectField. The descriptor
    /// table and the lookup built from it describe that layout.
    /// </summary>
    public sealed class TServerAddress : BaseXmlMessage, XmlMessage
    {
        
        /// <summary>
        /// The all-lowercase name must be matched exactly. "addressType" would not set this field.
        /// </summary>
        public string addresstype;
        
        public string protocol;
        
        public string ServerAddress;
        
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
        /// Matching is exact and case-sensitive. Unknown names return false, null values clear the
        /// field, and non-string values throw InvalidCastException.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
            if ("addresstype".Equals(fieldName)) {
                this.addresstype = ((string)(value));
                return true;
            }
            if ("protocol".Equals(fieldName)) {
                this.protocol = ((string)(value));
                return true;
            }
            if ("ServerAddress".Equals(fieldName)) {
                this.ServerAddress = ((string)(value));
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
        /// Names that setField would reject with false cause an ArgumentException here instead.
        /// </summary>
        public object getObjectField(string fieldName)
        {
            if ("addresstype".Equals(fieldName)) {
                return this.addresstype;
            }
            if ("protocol".Equals(fieldName)) {
                return this.protocol;
            }
            if ("ServerAddress".Equals(fieldName)) {
                return this.ServerAddress;
            }
            throw (new ArgumentException());
        }
        #endregion
        
        /// <summary>
        /// The attribute or element-value tag is the only thing distinguishing these three string
        /// descriptors.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[] {
                new FieldDescriptor("addresstype", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
                new FieldDescriptor("protocol", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
                new FieldDescriptor("ServerAddress", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)};


		/// <summary>
		/// This depends on fields being initialized first, which holds because it is declared
		/// later. Duplicate XmlTag values would break type initialization.
		/// </summary>
		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);


    }
}
