using com.obrotro.xml.rt;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MachineControlProtocol
{
	/// <summary>
	/// Information about UM_Management TRequestPowerOffMachine
	/// 
	/// Description: 
	///            Represents a request to power off a machine
	///        
	/// </summary>
	public sealed class TRequestPowerOffMachine : BaseXmlMessage, XmlMessage
	{
		
		/// <summary>
		/// Initializer and information for UM_Field MachineName
		/// </summary>
		public string MachineName;
		
		/// <summary>
		/// Initializer and information for UM_Field ClientName
		/// </summary>
		public string ClientName;
		
		/// <summary>
		/// Initializer and information for UM_Field ClientAddress
		/// </summary>
		public TClientAddress ClientAddress;
		
		/// <summary>
		/// Initializer and information for UM_Field Credentials
		/// </summary>
		public TCredentials Credentials;
		
		/// <summary>
		/// Initializer and information for UM_Field SessionContext
		/// </summary>
		public TSessionContext SessionContext;
		
		/// <summary>
		/// Field information for message TRequestPowerOffMachine
		/// </summary>
		public FieldDescriptor[] Fields
		{
			get {
					return fields;
			}
		}
		
		/// <summary>
		/// This descriptor table is shared by every instance and is built when the type is
		/// initialised. Each tag here must match a case label in setField(Object) and in
		/// getObjectField. If it does not, a field the marshaller knows about is refused when
		/// written and throws when read.
		/// </summary>
		private static readonly FieldDescriptor[] fields = 
			{
				new FieldDescriptor("MachineName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
				new FieldDescriptor("ClientName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
				new FieldDescriptor("ClientAddress", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
				new FieldDescriptor("Credentials", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
				new FieldDescriptor("SessionContext", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)			};
		
		/// <summary>
		/// ToDictionary runs once, when the type is first used, and keys each descriptor by its
		/// XmlTag. Two descriptors with the same tag make it throw, and the type then fails to
		/// initialise. Every new entry in fields needs a tag not already used.
		/// </summary>
		private static readonly Dictionary<String, FieldDescriptor> fieldLookup = fields.ToDictionary(field => {return field.XmlTag;});
		/// <summary>
		/// Dictionary of field access information for message TRequestPowerOffMachine
		/// </summary>
		public Dictionary<String, FieldDescriptor> FieldLookup
		{
			get {				
				return fieldLookup;
			}
		}
		
		/// <summary>
		/// Set field information for message TRequestPowerOffMachine
		/// </summary>
		public bool setField(String fieldName, bool value)
		{
			// No field of this message is a bool, so every name is refused with false rather than
			// an exception.
			return false;
		}
		
		/// <summary>
		/// Set field information for message TRequestPowerOffMachine
		/// </summary>
		public bool setField(String fieldName, int value)
		{
			return false;
		}
		/// <summary>
		/// Set field information for message TRequestPowerOffMachine
		/// </summary>
		public bool setField(String fieldName, Object value)
		{
			// Matching is exact and case-sensitive. A null fieldName matches no case and returns
			// false. A value of the wrong type throws InvalidCastException. A null value is stored
			// as null, because casting null to a reference type succeeds.
			switch(fieldName){ 
				case "MachineName":
					MachineName = (string)value;
					return true;
				
				case "ClientName":
					ClientName = (string)value;
					return true;
				
				case "ClientAddress":
					ClientAddress = (TClientAddress)value;
					return true;
				
				case "Credentials":
					Credentials = (TCredentials)value;
					return true;
				
				case "SessionContext":
					SessionContext = (TSessionContext)value;
					return true;			}
			
			return false;
		}
		
		/// <summary>
		/// Get the bool value of a field in message TRequestPowerOffMachine
		/// </summary>
		public bool getBooleanField(String fieldName)
		{
		
			// No field of this message is a bool, so every name, including null, throws.
			throw new ArgumentException();
		}
		
		/// <summary>
		/// Get the int value of a field in message TRequestPowerOffMachine
		/// </summary>
		public int getIntField(String fieldName)
		{
		
			throw new ArgumentException();
		}
		
		/// <summary>
		/// Get the int[] value of a field in message TRequestPowerOffMachine
		/// </summary>
		public int[] getIntArrayField(String fieldName)
		{
		
			throw new ArgumentException();
		}
		
		/// <summary>
		/// Get the Object value of a field in message TRequestPowerOffMachine
		/// </summary>
		public Object getObjectField(String fieldName)
		{
			// This is the read-side mirror of setField(Object). An unknown or null name throws
			// instead of returning null, so a missing field can be told apart from a field that is
			// set to null.
			switch(fieldName){ 
					case "MachineName":
						return MachineName;
					
					case "ClientName":
						return ClientName;
					
					case "ClientAddress":
						return ClientAddress;
					
					case "Credentials":
						return Credentials;
					
					case "SessionContext":
						return SessionContext;			}
		
			// An unknown name throws here, while setField returns false for it. Callers need to
			// handle both behaviours.
			throw new ArgumentException();
		}
	}

	/// <summary>
	/// Information about UM_Management TResponseError
	/// 
	/// Description: 
	///            A generic error for MCP operations
	///        
	/// </summary>
	public sealed class TResponseError : BaseXmlMessage, XmlMessage
	{
		
		/// <summary>
		/// Initializer and information for UM_Field ErrorId
		/// </summary>
		public string ErrorId;
		
		/// <summary>
		/// Initializer and information for UM_Field ErrorValue
		/// </summary>
		public TErrorValue ErrorValue;
		
		/// <summary>
		/// Field information for message TResponseError
		/// </summary>
		public FieldDescriptor[] Fields
		{
			get {
					return fields;
			}
		}
		
		private static readonly FieldDescriptor[] fields = 
			{
				new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
				new FieldDescriptor("ErrorValue", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)			};
		
		/// <summary>
		/// Same one-time keyed build as the field table above. A duplicate tag fails type
		/// initialisation.
		/// </summary>
		private static readonly Dictionary<String, FieldDescriptor> fieldLookup = fields.ToDictionary(field => {return field.XmlTag;});
		/// <summary>
		/// Dictionary of field access information for message TResponseError
		/// </summary>
		public Dictionary<String, FieldDescriptor> FieldLookup
		{
			get {				
				return fieldLookup;
			}
		}
		
		/// <summary>
		/// Set field information for message TResponseError
		/// </summary>
		public bool setField(String fieldName, bool value)
		{
			return false;
		}
		
		/// <summary>
		/// Set field information for message TResponseError
		/// </summary>
		public bool setField(String fieldName, int value)
		{
			return false;
		}
		/// <summary>
		/// Set field information for message TResponseError
		/// </summary>
		public bool setField(String fieldName, Object value)
		{
			// TResponseError and TResponsePowerOffMachine carry identical fields and tags. A
			// change to one usually needs the same change in the other.
			switch(fieldName){ 
				case "ErrorId":
					ErrorId = (string)value;
					return true;
				
				case "ErrorValue":
					ErrorValue = (TErrorValue)value;
					return true;			}
			
			return false;
		}
		
		/// <summary>
		/// Get the bool value of a field in message TResponseError
		/// </summary>
		public bool getBooleanField(String fieldName)
		{
		
			throw new ArgumentException();
		}
		
		/// <summary>
		/// Get the int value of a field in message TResponseError
		/// </summary>
		public int getIntField(String fieldName)
		{
		
			throw new ArgumentException();
		}
		
		/// <summary>
		/// Get the int[] value of a field in message TResponseError
		/// </summary>
		public int[] getIntArrayField(String fieldName)
		{
		
			throw new ArgumentException();
		}
		
		/// <summary>
		/// Get the Object value of a field in message TResponseError
		/// </summary>
		public Object getObjectField(String fieldName)
		{
			switch(fieldName){ 
					case "ErrorId":
						return ErrorId;
					
					case "ErrorValue":
						return ErrorValue;			}
		
			throw new ArgumentException();
		}
	}

	/// <summary>
	/// Information about UM_Management TResponsePowerOffMachine
	/// 
	/// Description: 
	///            Represents a response to a machine power off request
	///        
	/// </summary>
	public sealed class TResponsePowerOffMachine : BaseXmlMessage, XmlMessage
	{
		
		/// <summary>
		/// Initializer and information for UM_Field ErrorId
		/// </summary>
		public string ErrorId;
		
		/// <summary>
		/// Initializer and information for UM_Field ErrorValue
		/// </summary>
		public TErrorValue ErrorValue;
		
		/// <summary>
		/// Field information for message TResponsePowerOffMachine
		/// </summary>
		public FieldDescriptor[] Fields
		{
			get {
					return fields;
			}
		}
		
		private static readonly FieldDescriptor[] fields = 
			{
				new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
				new FieldDescriptor("ErrorValue", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)			};
		
		private static readonly Dictionary<String, FieldDescriptor> fieldLookup = fields.ToDictionary(field => {return field.XmlTag;});
		/// <summary>
		/// Dictionary of field access information for message TResponsePowerOffMachine
		/// </summary>
		public Dictionary<String, FieldDescriptor> FieldLookup
		{
			get {				
				return fieldLookup;
			}
		}
		
		/// <summary>
		/// Set field information for message TResponsePowerOffMachine
		/// </summary>
		public bool setField(String fieldName, bool value)
		{
			return false;
		}
		
		/// <summary>
		/// Set field information for message TResponsePowerOffMachine
		/// </summary>
		public bool setField(String fieldName, int value)
		{
			return false;
		}
		/// <summary>
		/// Set field information for message TResponsePowerOffMachine
		/// </summary>
		public bool setField(String fieldName, Object value)
		{
			// Mirrors TResponseError.setField. Keep the two in step.
			switch(fieldName){ 
				case "ErrorId":
					ErrorId = (string)value;
					return true;
				
				case "ErrorValue":
					ErrorValue = (TErrorValue)value;
					return true;			}
			
			return false;
		}
		
		/// <summary>
		/// Get the bool value of a field in message TResponsePowerOffMachine
		/// </summary>
		public bool getBooleanField(String fieldName)
		{
		
			throw new ArgumentException();
		}
		
		/// <summary>
		/// Get the int value of a field in message TResponsePowerOffMachine
		/// </summary>
		public int getIntField(String fieldName)
		{
		
			throw new ArgumentException();
		}
		
		/// <summary>
		/// Get the int[] value of a field in message TResponsePowerOffMachine
		/// </summary>
		public int[] getIntArrayField(String fieldName)
		{
		
			throw new ArgumentException();
		}
		
		/// <summary>
		/// Get the Object value of a field in message TResponsePowerOffMachine
		/// </summary>
		public Object getObjectField(String fieldName)
		{
			switch(fieldName){ 
					case "ErrorId":
						return ErrorId;
					
					case "ErrorValue":
						return ErrorValue;			}
		
			throw new ArgumentException();
		}
	}

	/// <summary>
	/// Information about UM_Management TSessionContext
	/// 
	/// Description: 
	///            Represents session context key-value pairs
	///        
	/// </summary>
	public sealed class TSessionContext : BaseXmlMessage, XmlMessage
	{
		
		/// <summary>
		/// Initializer and information for UM_Field SessionContextEntry
		/// </summary>
		public TSessionContextEntry[] SessionContextEntry;
		
		/// <summary>
		/// Field information for message TSessionContext
		/// </summary>
		public FieldDescriptor[] Fields
		{
			get {
					return fields;
			}
		}
		
		private static readonly FieldDescriptor[] fields = 
			{
				new FieldDescriptor("SessionContextEntry", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)			};
		
		private static readonly Dictionary<String, FieldDescriptor> fieldLookup = fields.ToDictionary(field => {return field.XmlTag;});
		/// <summary>
		/// Dictionary of field access information for message TSessionContext
		/// </summary>
		public Dictionary<String, FieldDescriptor> FieldLookup
		{
			get {				
				return fieldLookup;
			}
		}
		
		/// <summary>
		/// Set field information for message TSessionContext
		/// </summary>
		public bool setField(String fieldName, bool value)
		{
			return false;
		}
		
		/// <summary>
		/// Set field information for message TSessionContext
		/// </summary>
		public bool setField(String fieldName, int value)
		{
			return false;
		}
		/// <summary>
		/// Set field information for message TSessionContext
		/// </summary>
		public bool setField(String fieldName, Object value)
		{
			switch(fieldName){ 
				case "SessionContextEntry":
					// SessionContextEntry repeats in the XML, so each incoming element is passed
					// to ExtendArray by ref instead of overwriting the field. Casting null
					// succeeds here and is passed on as well.
					BaseXmlMessage.ExtendArray(ref SessionContextEntry, ((TSessionContextEntry)value));
					return true;			}
			
			return false;
		}
		
		/// <summary>
		/// Get the bool value of a field in message TSessionContext
		/// </summary>
		public bool getBooleanField(String fieldName)
		{
		
			throw new ArgumentException();
		}
		
		/// <summary>
		/// Get the int value of a field in message TSessionContext
		/// </summary>
		public int getIntField(String fieldName)
		{
		
			throw new ArgumentException();
		}
		
		/// <summary>
		/// Get the int[] value of a field in message TSessionContext
		/// </summary>
		public int[] getIntArrayField(String fieldName)
		{
		
			throw new ArgumentException();
		}
		
		/// <summary>
		/// Get the Object value of a field in message TSessionContext
		/// </summary>
		public Object getObjectField(String fieldName)
		{
			switch(fieldName){ 
					case "SessionContextEntry":
						// Returns the whole array and not one entry. It stays null until the first
						// entry has been set.
						return SessionContextEntry;			}
		
			throw new ArgumentException();
		}
	}

	/// <summary>
	/// Information about UM_Management TSessionContextEntry
	/// 
	/// Description: 
	///            Represents an individual session context key-value pair entry
	///        
	/// </summary>
	public sealed class TSessionContextEntry : BaseXmlMessage, XmlMessage
	{
		
		/// <summary>
		/// Initializer and information for UM_Field name
		/// </summary>
		public string name;
		
		/// <summary>
		/// Initializer and information for UM_Field SessionContextEntry
		/// </summary>
		public string SessionContextEntry;
		
		/// <summary>
		/// Field information for message TSessionContextEntry
		/// </summary>
		public FieldDescriptor[] Fields
		{
			get {
					return fields;
			}
		}
		
		/// <summary>
		/// The name is read from an attribute, while the string value comes from this element's own
		/// text. The field shares its tag with the parent's array field, which is why the value
		/// field is named SessionContextEntry.
		/// </summary>
		private static readonly FieldDescriptor[] fields = 
			{
				new FieldDescriptor("name", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
				new FieldDescriptor("SessionContextEntry", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)			};
		
		private static readonly Dictionary<String, FieldDescriptor> fieldLookup = fields.ToDictionary(field => {return field.XmlTag;});
		/// <summary>
		/// Dictionary of field access information for message TSessionContextEntry
		/// </summary>
		public Dictionary<String, FieldDescriptor> FieldLookup
		{
			get {				
				return fieldLookup;
			}
		}
		
		/// <summary>
		/// Set field information for message TSessionContextEntry
		/// </summary>
		public bool setField(String fieldName, bool value)
		{
			return false;
		}
		
		/// <summary>
		/// Set field information for message TSessionContextEntry
		/// </summary>
		public bool setField(String fieldName, int value)
		{
			return false;
		}
		/// <summary>
		/// Set field information for message TSessionContextEntry
		/// </summary>
		public bool setField(String fieldName, Object value)
		{
			switch(fieldName){ 
				case "name":
					name = (string)value;
					return true;
				
				case "SessionContextEntry":
					// The element text is stored under the same name as the element itself,
					// matching the descriptor's UM_CURRENT_ELEMENT_VALUE.
					SessionContextEntry = (string)value;
					return true;			}
			
			return false;
		}
		
		/// <summary>
		/// Get the bool value of a field in message TSessionContextEntry
		/// </summary>
		public bool getBooleanField(String fieldName)
		{
		
			throw new ArgumentException();
		}
		
		/// <summary>
		/// Get the int value of a field in message TSessionContextEntry
		/// </summary>
		public int getIntField(String fieldName)
		{
		
			throw new ArgumentException();
		}
		
		/// <summary>
		/// Get the int[] value of a field in message TSessionContextEntry
		/// </summary>
		public int[] getIntArrayField(String fieldName)
		{
		
			throw new ArgumentException();
		}
		
		/// <summary>
		/// Get the Object value of a field in message TSessionContextEntry
		/// </summary>
		public Object getObjectField(String fieldName)
		{
			switch(fieldName){ 
					case "name":
						return name;
					
					case "SessionContextEntry":
						return SessionContextEntry;			}
		
			throw new ArgumentException();
		}
	}
}
