using System;
using System.Collections.Generic;
using System.Linq;

namespace NFuseProtocol
{
	using com.obrotro.xml.rt;
	
    /// <summary>
    /// Carries a user-info response as public fields that generic code sets and reads by name.
    /// setField(string, object) routes each name to its field with a cast, and getObjectField
    /// mirrors it for reading. The static descriptor array and the dictionary built from it
    /// describe the six fields. Two of the fields hold nested message objects rather than text:
    /// MPSError and UserIdentityInfo.
    /// </summary>
    public sealed class TResponseUserInfo : BaseXmlMessage, XmlMessage
    {
        
        public string ErrorId;
        
        public string BrowserError;
        
        public TMPSError MPSError;
        
        /// <summary>
        /// This array starts null. setField appends through ExtendArray instead of replacing it, so
        /// repeated values for this name accumulate rather than overwrite.
        /// </summary>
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
        /// Both this and the int overload always return false, since every field here is a string,
        /// an array or a nested object.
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
        /// Matching is ordinal and case-sensitive. For example, "errorid" falls through every check
        /// and returns false.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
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
                // The ref argument lets ExtendArray replace the field's array with a new instance.
                BaseXmlMessage.ExtendArray(ref this.RemedyHint, ((string)(value)));
                return true;
            }
            if ("UserIdentityInfo".Equals(fieldName)) {
                // A value that is not a TUserIdentityInfo throws InvalidCastException here.
                // Passing null clears the nested object.
                this.UserIdentityInfo = ((TUserIdentityInfo)(value));
                return true;
            }
            if ("LeasingStatus".Equals(fieldName)) {
                this.LeasingStatus = ((string)(value));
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
        /// An unrecognised name throws ArgumentException, whereas setField returns false for the
        /// same input.
        /// </summary>
        public object getObjectField(string fieldName)
        {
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
        /// The order and names here correspond to the branches in setField and getObjectField. Keep
        /// all three in step when changing fields.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[] {
                new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
                new FieldDescriptor("BrowserError", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
                new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
                new FieldDescriptor("RemedyHint", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
                new FieldDescriptor("UserIdentityInfo", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
                new FieldDescriptor("LeasingStatus", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)};


		/// <summary>
		/// Static initializers run top to bottom, so this must follow fields or it would read null.
		/// A duplicate XmlTag would make ToDictionary throw while the type initializes.
		/// </summary>
		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);


    }
}
