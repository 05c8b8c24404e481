using System;
using System.Collections.Generic;
using System.Linq;

namespace NFuseProtocol
{
	using com.obrotro.xml.rt;
	
    /// <summary>
    /// Wraps a single server farm name string that can be set and read by name, with one descriptor
    /// tagging it as a text value.
    /// </summary>
    public sealed class TServerFarmData : BaseXmlMessage, XmlMessage
    {
        
        public string ServerFarmName;
        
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
        /// Only the exact name "ServerFarmName" is accepted. Anything else returns false, and a
        /// non-string value throws InvalidCastException.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
            if ("ServerFarmName".Equals(fieldName)) {
                this.ServerFarmName = ((string)(value));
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
        /// Any name other than "ServerFarmName", including null, throws ArgumentException.
        /// </summary>
        public object getObjectField(string fieldName)
        {
            if ("ServerFarmName".Equals(fieldName)) {
                return this.ServerFarmName;
            }
            throw (new ArgumentException());
        }
        #endregion
        
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[] {
                new FieldDescriptor("ServerFarmName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)};


		/// <summary>
		/// With a single descriptor no duplicate key can arise. The dictionary still depends on
		/// fields being initialized first, because static initializers run in textual order.
		/// </summary>
		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);


    }
}
