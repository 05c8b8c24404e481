/*
 * Stores a desktop-assignment reply as public fields and lets a generic XML runtime reach them by
 * name. A static descriptor table lists each field's name, value kind and XML form. A dictionary
 * keyed by XML tag finds descriptors, and setField and getObjectField then write and read the
 * matching field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Schema;
using com.obrotro.xml.rt;
 namespace  NFuseProtocol {

 	/// <remarks/>
	public  sealed  class TResponseDesktopAssignment: BaseXmlMessage, XmlMessage {
 
		/// <remarks/>
		public string ErrorId;
		/// <remarks/>
		public string BrowserError;
 		/// <remarks/>
		public TMPSError MPSError;
		/// <remarks/>
		public string[] RemedyHint;
		/// <remarks/>
		public string DesktopHostName;
		/// <remarks/>
		public string LeasingStatus;

		#region Reflection Data
		/// <summary>
		/// There is one entry per public field, shared by all instances. MPSError is a nested
		/// struct and RemedyHint is the only array.
		/// </summary>
		private static readonly FieldDescriptor[] fields = new FieldDescriptor[] {
		    new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), 
		    new FieldDescriptor("BrowserError", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), 
		    new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME), 
		    new FieldDescriptor("RemedyHint", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE), 
		    new FieldDescriptor("DesktopHostName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), 
		    new FieldDescriptor("LeasingStatus", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), 
		};

		/// <summary>
		/// Lookup table by XML tag to FieldDescriptor
		/// </summary>
		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
 
		public FieldDescriptor[] Fields => fields;

		/// <summary>
		/// The backing dictionary is built once by ToDictionary over XmlTag, so two descriptors
		/// with the same tag would make type initialization throw.
		/// </summary>
		public Dictionary<string, FieldDescriptor> FieldLookup => fieldLookup;

		/// <summary>
		/// No field is boolean or integer, so this overload and the int overload always return
		/// false.
		/// </summary>
		public bool setField(string fieldName, bool value) {
			return false;
		}

		public bool setField(string fieldName, int value) {
			return false;
		}

		/// <summary>
		/// Compares fieldName case-sensitively with each field name and casts value to that field's
		/// type. For example, setField("ErrorId", 5) throws InvalidCastException, while an unknown
		/// or null name returns false.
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
				// The array is not replaced here; it is passed by reference to ExtendArray with
				// the single cast string.
				ExtendArray(ref RemedyHint, (string) value);
				return true;
			}				
			if ("DesktopHostName".Equals(fieldName)) {
				DesktopHostName = (string) value;
				return true;
			}				
			if ("LeasingStatus".Equals(fieldName)) {
				LeasingStatus = (string) value;
				return true;
			}				
			return false;
		}

		/// <summary>
		/// No boolean, int or int-array field exists, so this getter and the next two throw for
		/// every name.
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
		/// Unlike setField, an unknown or null name throws ArgumentException here instead of
		/// returning false.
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
			if ("DesktopHostName".Equals(fieldName)) {
				return DesktopHostName;
			}				
			if ("LeasingStatus".Equals(fieldName)) {
				return LeasingStatus;
			}				
			throw new System.ArgumentException();
		}

		#endregion Reflection Data
		public TResponseDesktopAssignment() {}
 	}
}
