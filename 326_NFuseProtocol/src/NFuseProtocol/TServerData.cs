using System;
using System.Collections.Generic;
using System.Linq;

namespace NFuseProtocol
{
	using com.obrotro.xml.rt;
	
    /// <summary>
    /// Holds three server description strings that generic code sets and reads by name. Each string
    /// is tagged in the descriptor table as a text value. setField and getObjectField map the same
    /// three names onto the public fields, and the lookup dictionary indexes the descriptors.
    /// </summary>
    public sealed class TServerData : BaseXmlMessage, XmlMessage
    {
        
        public string ServerName;
        
        public string ServerType;
        
        public string ClientType;
        
        #region XmlMessage Members
        
        public FieldDescriptor[] Fields
        {
            get { return fields; }
        }
        
        public Dictionary<string, FieldDescriptor> FieldLookup
        {
            get { return fieldLookup; }
        }
        
        /// <summary>
        /// This always returns false. No field here is boolean, and the int overload below is the
        /// same.
        /// </summary>
        public bool setField(string fieldName, bool value)
        {
            return false;
        }
        
        public bool setField(string fieldName, int value)
        {
            return false;
        }
        
        /// <summary>
        /// A non-string value throws on the cast, a null value clears the field, and an unknown
        /// name returns false without changing anything.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
            if ("ServerName".Equals(fieldName)) {
                this.ServerName = ((string)(value));
                return true;
            }
            if ("ServerType".Equals(fieldName)) {
                this.ServerType = ((string)(value));
                return true;
            }
            if ("ClientType".Equals(fieldName)) {
                this.ClientType = ((string)(value));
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
        /// For names not listed, this throws ArgumentException, unlike setField which reports
        /// failure with false.
        /// </summary>
        public object getObjectField(string fieldName)
        {
            if ("ServerName".Equals(fieldName)) {
                return this.ServerName;
            }
            if ("ServerType".Equals(fieldName)) {
                return this.ServerType;
            }
            if ("ClientType".Equals(fieldName)) {
                return this.ClientType;
            }
            throw (new ArgumentException());
        }
        #endregion
        
        /// <summary>
        /// These names must stay identical to the literals in setField and getObjectField.
        /// Otherwise a described field could not be set or read.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[] {
                new FieldDescriptor("ServerName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
                new FieldDescriptor("ServerType", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
                new FieldDescriptor("ClientType", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)};


		/// <summary>
		/// Static initializers run in declaration order, so this must remain below fields. A
		/// duplicate XmlTag would throw while the type initializes.
		/// </summary>
		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);


    }
}
