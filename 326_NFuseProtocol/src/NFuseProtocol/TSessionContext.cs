using System;
using System.Collections.Generic;
using System.Linq;

namespace NFuseProtocol
{
	using com.obrotro.xml.rt;
	
    /// <summary>
    /// Collects a list of session context entries, each a nested TSessionContextEntry object.
    /// setField adds one entry at a time through ExtendArray, and getObjectField returns the whole
    /// array. The single descriptor marks the field as an array of structs named by the current
    /// element.
    /// </summary>
    public sealed class TSessionContext : BaseXmlMessage, XmlMessage
    {
        
        /// <summary>
        /// This stays null until the first entry is set. It is grown through ExtendArray, never
        /// assigned directly.
        /// </summary>
        public TSessionContextEntry[] SessionContextEntry;
        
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
        
        public bool setField(string fieldName, object value)
        {
            if ("SessionContextEntry".Equals(fieldName)) {
                // Each call hands over one entry, not a whole array. A value that is not a
                // TSessionContextEntry throws InvalidCastException before the array is touched.
                BaseXmlMessage.ExtendArray(ref this.SessionContextEntry, ((TSessionContextEntry)(value)));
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
        
        public object getObjectField(string fieldName)
        {
            if ("SessionContextEntry".Equals(fieldName)) {
                // This returns the stored array reference itself, which may still be null if no
                // entry was ever set.
                return this.SessionContextEntry;
            }
            throw (new ArgumentException());
        }
        #endregion
        
        /// <summary>
        /// UM_ARRAY_STRUCT here matches the per-element ExtendArray handling in setField.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[] {
                new FieldDescriptor("SessionContextEntry", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)};


		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);


    }
}
