using System;
using System.Collections.Generic;
using System.Linq;

namespace NFuseProtocol
{
	using com.obrotro.xml.rt;
	
    /// <summary>
    /// Holds a credential-validation response and exposes its fields by name for generic reading
    /// and writing. It is the only class here with a boolean field, ShowPasswordExpiryWarning, so
    /// that field travels through setField(string, bool) and getBooleanField while every other
    /// field uses the object overload and getObjectField. The static descriptor table marks that
    /// field as UM_BOOL and the rest as strings, a string array or nested objects. The lookup
    /// dictionary is derived from that table once, when the type initializes.
    /// </summary>
    public sealed class TResponseValidateCredentials : BaseXmlMessage, XmlMessage
    {
        
        /// <summary>
        /// This is stored as a string and is never parsed here, so any text is kept as given.
        /// </summary>
        public string DaysUntilPasswordExpiry;
        
        /// <summary>
        /// This stays false until setField(string, bool) is called with this exact name.
        /// </summary>
        public bool ShowPasswordExpiryWarning;
        
        public string ErrorId;
        
        public string BrowserError;
        
        public TMPSError MPSError;
        
        public string[] RemedyHint;
        
        public TUserIdentityInfo UserIdentityInfo;
        
        public string LeasingStatus;
        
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
        /// Only this one name is accepted. Any other name, including ones handled by the object
        /// overload, returns false.
        /// </summary>
        public bool setField(string fieldName, bool value)
        {
            if ("ShowPasswordExpiryWarning".Equals(fieldName)) {
                this.ShowPasswordExpiryWarning = value;
                return true;
            }
            return false;
        }
        
        public bool setField(string fieldName, int value)
        {
            return false;
        }
        
        /// <summary>
        /// ShowPasswordExpiryWarning is deliberately absent from this overload, so passing it here
        /// returns false and leaves the flag unchanged. Other names follow the same case-sensitive
        /// matching used throughout, and a wrong value type throws InvalidCastException.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
            if ("DaysUntilPasswordExpiry".Equals(fieldName)) {
                this.DaysUntilPasswordExpiry = ((string)(value));
                return true;
            }
            if ("ErrorId".Equals(fieldName)) {
                this.ErrorId = ((string)(value));
                return true;
            }
            if ("BrowserError".Equals(fieldName)) {
                this.BrowserError = ((string)(value));
                return true;
            }
            if ("MPSError".Equals(fieldName)) {
                this.MPSError = ((TMPSError)(value));
                return true;
            }
            if ("RemedyHint".Equals(fieldName)) {
                // RemedyHint is passed by ref so ExtendArray can swap in a new array, unlike the
                // direct assignments above.
                BaseXmlMessage.ExtendArray(ref this.RemedyHint, ((string)(value)));
                return true;
            }
            if ("UserIdentityInfo".Equals(fieldName)) {
                this.UserIdentityInfo = ((TUserIdentityInfo)(value));
                return true;
            }
            if ("LeasingStatus".Equals(fieldName)) {
                this.LeasingStatus = ((string)(value));
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// This is the only getter that returns the boolean field. Asking getObjectField for it
        /// throws instead.
        /// </summary>
        public bool getBooleanField(string fieldName)
        {
            if ("ShowPasswordExpiryWarning".Equals(fieldName)) {
                return this.ShowPasswordExpiryWarning;
            }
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
        /// Every name except ShowPasswordExpiryWarning resolves here. That name and any unknown
        /// name throw ArgumentException.
        /// </summary>
        public object getObjectField(string fieldName)
        {
            if ("DaysUntilPasswordExpiry".Equals(fieldName)) {
                return this.DaysUntilPasswordExpiry;
            }
            if ("ErrorId".Equals(fieldName)) {
                return this.ErrorId;
            }
            if ("BrowserError".Equals(fieldName)) {
                return this.BrowserError;
            }
            if ("MPSError".Equals(fieldName)) {
                return this.MPSError;
            }
            if ("RemedyHint".Equals(fieldName)) {
                return this.RemedyHint;
            }
            if ("UserIdentityInfo".Equals(fieldName)) {
                return this.UserIdentityInfo;
            }
            if ("LeasingStatus".Equals(fieldName)) {
                return this.LeasingStatus;
            }
            throw (new ArgumentException());
        }
        #endregion
        
        /// <summary>
        /// The second entry is the only UM_BOOL descriptor. Its kind has to agree with the bool
        /// overloads that handle it.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[] {
                new FieldDescriptor("DaysUntilPasswordExpiry", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
                new FieldDescriptor("ShowPasswordExpiryWarning", FieldType.UM_BOOL, XmlType.UM_TEXT_VALUE),
                new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
                new FieldDescriptor("BrowserError", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
                new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
                new FieldDescriptor("RemedyHint", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
                new FieldDescriptor("UserIdentityInfo", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
                new FieldDescriptor("LeasingStatus", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)};


		/// <summary>
		/// This must stay after fields, because static initializers run in declaration order. A
		/// repeated XmlTag would make ToDictionary throw during type initialization.
		/// </summary>
		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);


    }
}
