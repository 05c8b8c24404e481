/*
 * Holds a ticket response as plain public fields and lets generic code fill or read it by field
 * name instead of by typed member. setField(string, object) matches the name against fixed
 * literals and assigns the value, and getObjectField reads the same names back. The static
 * descriptor table and its lookup give each field's kind and XML placement. No field here is
 * boolean or integer, so the bool and int overloads and the typed getters accept no name at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NFuseProtocol
{
	using com.obrotro.xml.rt;
	
    public sealed class TResponseTicket : BaseXmlMessage, XmlMessage
    {
        
        public string ErrorId;
        
        public string BrowserError;
        
        public TMPSError MPSError;
        
        /// <summary>
        /// This is the only multi-valued field here. It starts null and is grown through
        /// ExtendArray rather than overwritten.
        /// </summary>
        public string[] RemedyHint;
        
        public string Ticket;
        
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
        /// This always returns false because no field is boolean. Every value, including text, must
        /// go through the object overload.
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
        /// Names are compared case-sensitively and in order. An unknown or null name returns false
        /// without throwing. A value of the wrong runtime type makes the cast throw
        /// InvalidCastException, and a null value simply clears a scalar field.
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
                // The array is passed by ref so the helper can put a different array instance into
                // the field. That is why RemedyHint is not assigned directly like the scalar
                // fields.
                BaseXmlMessage.ExtendArray(ref this.RemedyHint, ((string)(value)));
                return true;
            }
            if ("Ticket".Equals(fieldName)) {
                this.Ticket = ((string)(value));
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
        /// Unlike setField, an unknown or null name here throws ArgumentException instead of
        /// returning a flag.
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
                // This returns the stored array reference itself, so changes the caller makes to
                // its elements are seen by the message.
                return this.RemedyHint;
            }
            if ("Ticket".Equals(fieldName)) {
                return this.Ticket;
            }
            if ("LeasingStatus".Equals(fieldName)) {
                return this.LeasingStatus;
            }
            throw (new ArgumentException());
        }
        #endregion
        
        /// <summary>
        /// The names in this table match the literals in setField and getObjectField. Adding a
        /// field means changing all three places.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[] {
                new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
                new FieldDescriptor("BrowserError", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
                new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
                new FieldDescriptor("RemedyHint", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
                new FieldDescriptor("Ticket", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
                new FieldDescriptor("LeasingStatus", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)};


		/// <summary>
		/// This is built from fields during type initialization, so it must stay declared after
		/// fields, because static initializers run in textual order. Moved above it, ToDictionary
		/// would receive a null source. Two descriptors with the same XmlTag would also make
		/// ToDictionary throw, and the class would fail to initialize.
		/// </summary>
		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);


    }
}
