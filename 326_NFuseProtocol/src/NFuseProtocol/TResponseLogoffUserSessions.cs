/*
 * Keeps the fields of a log-off-user-sessions reply and lets a generic XML runtime set and read
 * them by name. A shared static descriptor table holds each field's kind and XML form. A tag-keyed
 * dictionary finds descriptors, and setField and getObjectField bind names to fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Schema;
using com.obrotro.xml.rt;
 namespace  NFuseProtocol {

 	/// <remarks/>
	public  sealed  class TResponseLogoffUserSessions: BaseXmlMessage, XmlMessage {
 
		/// <remarks/>
		public string ErrorId;
		/// <remarks/>
		public string BrowserError;
 		/// <remarks/>
		public TMPSError MPSError;
		/// <remarks/>
		public string[] RemedyHint;
		/// <remarks/>
		public string LeasingStatus;

		#region Reflection Data
		/// <summary>
		/// One descriptor per field; RemedyHint is the single array and MPSError the single nested
		/// struct.
		/// </summary>
		private static readonly FieldDescriptor[] fields = new FieldDescriptor[] {
		    new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), 
		    new FieldDescriptor("BrowserError", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), 
		    new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME), 
		    new FieldDescriptor("RemedyHint", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE), 
		    new FieldDescriptor("LeasingStatus", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), 
		};

		/// <summary>
		/// Lookup table by XML tag to FieldDescriptor
		/// </summary>
		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
 
		public FieldDescriptor[] Fields => fields;

		/// <summary>
		/// The dictionary is created once from the table by XmlTag, so a duplicate tag would throw
		/// during type initialization.
		/// </summary>
		public Dictionary<string, FieldDescriptor> FieldLookup => fieldLookup;

		/// <summary>
		/// Returns false for any name, because the class has no boolean field.
		/// </summary>
		public bool setField(string fieldName, bool value) {
			return false;
		}

		public bool setField(string fieldName, int value) {
			return false;
		}

		/// <summary>
		/// Each name is compared case-sensitively. A match casts and stores value and returns true;
		/// otherwise false comes back after all five checks.
		/// </summary>
		public bool setField(string fieldName, object value) {
				
			if ("ErrorId".Equals(fieldName)) {
				ErrorId = (string) value;
				return true;
			}				
			if ("BrowserError".Equals(fieldName)) {
				BrowserError = (string) value;
				return true;
			}				
			if ("MPSError".Equals(fieldName)) {
				MPSError = (TMPSError) value;
				return true;
			}				
			if ("RemedyHint".Equals(fieldName)) {
				// ExtendArray receives the array by reference plus the one cast string, rather
				// than the field being assigned here.
				ExtendArray(ref RemedyHint, (string) value);
				return true;
			}				
			if ("LeasingStatus".Equals(fieldName)) {
				LeasingStatus = (string) value;
				return true;
			}				
			return false;
		}

		/// <summary>
		/// Throws for any name, because no boolean field exists.
		/// </summary>
		public bool getBooleanField(string fieldName) {

			throw new System.ArgumentException();
		}

		public int getIntField(string fieldName) {

			throw new System.ArgumentException();
		}

		public int[] getIntArrayField(string fieldName) {

			throw new System.ArgumentException();
		}

		/// <summary>
		/// Throws ArgumentException when the name matches none of the five fields.
		/// </summary>
		public object getObjectField(string fieldName){
				
			if ("ErrorId".Equals(fieldName)) {
				return ErrorId;
			}				
			if ("BrowserError".Equals(fieldName)) {
				return BrowserError;
			}				
			if ("MPSError".Equals(fieldName)) {
				return MPSError;
			}				
			if ("RemedyHint".Equals(fieldName)) {
				return RemedyHint;
			}				
			if ("LeasingStatus".Equals(fieldName)) {
				return LeasingStatus;
			}				
			throw new System.ArgumentException();
		}

		#endregion Reflection Data
		public TResponseLogoffUserSessions() {}
 	}
}
