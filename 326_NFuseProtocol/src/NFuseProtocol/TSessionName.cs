using System;
using System.Collections.Generic;
using System.Linq;

namespace NFuseProtocol
{
	using com.obrotro.xml.rt;
	
    /// <summary>
    /// Describes a session name made of two strings plus a nested THostId object. All three are set
    /// through setField(string, object) and read through getObjectField by exact field name. The
    /// descriptor table tags HostId as a struct identified by element name and the two strings as
    /// text values.
    /// </summary>
    public sealed class TSessionName : BaseXmlMessage, XmlMessage
    {
        
        public string InName;
        
        public THostId HostId;
        
        public string SessionId;
        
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
        /// String fields take a string cast and HostId takes a THostId cast. A value of the wrong
        /// type throws InvalidCastException, and an unmatched name returns false.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
            if ("InName".Equals(fieldName)) {
                this.InName = ((string)(value));
                return true;
            }
            if ("HostId".Equals(fieldName)) {
                // This stores the given object reference itself, so later changes to that THostId
                // are seen through this message.
                this.HostId = ((THostId)(value));
                return true;
            }
            if ("SessionId".Equals(fieldName)) {
                this.SessionId = ((string)(value));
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
        /// This returns HostId as the stored reference. Unknown or null names throw
        /// ArgumentException.
        /// </summary>
        public object getObjectField(string fieldName)
        {
            if ("InName".Equals(fieldName)) {
                return this.InName;
            }
            if ("HostId".Equals(fieldName)) {
                return this.HostId;
            }
            if ("SessionId".Equals(fieldName)) {
                return this.SessionId;
            }
            throw (new ArgumentException());
        }
        #endregion
        
        /// <summary>
        /// HostId is the only UM_STRUCT entry, matching the only non-string cast in setField.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[] {
                new FieldDescriptor("InName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
                new FieldDescriptor("HostId", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
                new FieldDescriptor("SessionId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)};


		/// <summary>
		/// This depends on fields being initialized first, which holds because it is declared below
		/// it. A duplicate XmlTag would make ToDictionary throw during type initialization.
		/// </summary>
		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);


    }
}
