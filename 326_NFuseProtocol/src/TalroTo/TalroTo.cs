using com.obrotro.xml.rt;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalroTo
{
	/// <summary>
	/// Marshaller for the TalroTo dialect
	/// </summary>
	public sealed class TalroToMarshaller : XmlMarshall
	{
		/// <summary>
		/// Returned as the document's DTD name. It must stay in step with the DTD that defines the
		/// tags listed below.
		/// </summary>
		private static readonly String DTD = "GalretiaSTA.dtd";
	
		private static readonly String DocumentName = "TalroTo";
	
		/// <summary>
		/// Every element name the marshaller handles must be listed here. A message whose tag is
		/// missing from this list is not known to the dialect through getXmlTags.
		/// </summary>
		private static readonly String[] XmlTag = {"ResponseError", "ResponseTicketRefresh", "RequestTicketRefresh", "ResponseSave", "RequestSave", "Ticket", "ResponseData", "TicketData", "Value", "RequestData", "ResponseTicket", "AuthorityID", "RequestTicket", "Control"};
	
		/// <summary>
		/// Useful for testing of sending alternate versions of a dialect
		/// </summary>
		public TalroToMarshaller(int sendVersionMajor, int sendVersionMinor) : base(sendVersionMajor, sendVersionMinor)
		{
		}
	
		/// <summary>
		/// Constructor for marshaller
		/// </summary>
		public TalroToMarshaller() : base()
		{
		}
	
		/// <summary>
		/// Get DTD Name
		/// </summary>
		public override String getDTDName()
		{
			return DTD;
		}
	
		/// <summary>
		/// Get document name
		/// </summary>
		public override String getDocumentName()
		{
			return DocumentName;
		}
	
		/// <summary>
		/// Get XML tags
		/// </summary>
		public override String[] getXmlTags()
		{
			// The shared static array itself is returned, so any change a caller makes to it is
			// seen by every marshaller instance.
			return XmlTag;
		}
	}

	/// <summary>
	/// Information about TAuthorityID
	/// 
	/// Description: 
	///            Authority ID structure
	///        
	/// </summary>
	public sealed class TAuthorityID : BaseXmlMessage, XmlMessage
	{
		
		/// <summary>
		/// Initializer and information for UM_Field authorityType
		/// </summary>
		public string authorityType;
		
		/// <summary>
		/// Initializer and information for UM_Field AuthorityID
		/// </summary>
		public string AuthorityID;
		
		/// <summary>
		/// Field information for message TAuthorityID
		/// </summary>
		public FieldDescriptor[] Fields
		{
			get {
					return fields;
			}
		}
		
		/// <summary>
		/// authorityType comes from an attribute, and the ID string is the element's own text.
		/// </summary>
		private static readonly FieldDescriptor[] fields = 
			{
				new FieldDescriptor("authorityType", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
				new FieldDescriptor("AuthorityID", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)			};
		
		private static readonly Dictionary<String, FieldDescriptor> fieldLookup = fields.ToDictionary(field => {return field.XmlTag;});
		/// <summary>
		/// Dictionary of field access information for message TAuthorityID
		/// </summary>
		public Dictionary<String, FieldDescriptor> FieldLookup
		{
			get {				
				return fieldLookup;
			}
		}
		
		/// <summary>
		/// Set field information for message TAuthorityID
		/// </summary>
		public bool setField(String fieldName, bool value)
		{
			return false;
		}
		
		/// <summary>
		/// Set field information for message TAuthorityID
		/// </summary>
		public bool setField(String fieldName, int value)
		{
			return false;
		}
		/// <summary>
		/// Set field information for message TAuthorityID
		/// </summary>
		public bool setField(String fieldName, Object value)
		{
			switch(fieldName){ 
				case "authorityType":
					authorityType = (string)value;
					return true;
				
				case "AuthorityID":
					AuthorityID = (string)value;
					return true;			}
			
			return false;
		}
		
		/// <summary>
		/// Get the bool value of a field in message TAuthorityID
		/// </summary>
		public bool getBooleanField(String fieldName)
		{
		
			throw new ArgumentException();
		}
		
		/// <summary>
		/// Get the int value of a field in message TAuthorityID
		/// </summary>
		public int getIntField(String fieldName)
		{
		
			throw new ArgumentException();
		}
		
		/// <summary>
		/// Get the int[] value of a field in message TAuthorityID
		/// </summary>
		public int[] getIntArrayField(String fieldName)
		{
		
			throw new ArgumentException();
		}
		
		/// <summary>
		/// Get the Object value of a field in message TAuthorityID
		/// </summary>
		public Object getObjectField(String fieldName)
		{
			switch(fieldName){ 
					case "authorityType":
						return authorityType;
					
					case "AuthorityID":
						return AuthorityID;			}
		
			throw new ArgumentException();
		}
	}

	/// <summary>
	/// Information about TControl
	/// 
	/// Description: 
	///            Control structure
	///        
	/// </summary>
	public sealed class TControl : BaseXmlMessage, XmlMessage
	{
		
		/// <summary>
		/// Initializer and information for UM_Field Refreshable
		/// </summary>
		public bool Refreshable;
		
		/// <summary>
		/// Field information for message TControl
		/// </summary>
		public FieldDescriptor[] Fields
		{
			get {
					return fields;
			}
		}
		
		/// <summary>
		/// This is the only message in these files that has a bool field. Its value travels through
		/// the bool overloads, so the Object overload below refuses it.
		/// </summary>
		private static readonly FieldDescriptor[] fields = 
			{
				new FieldDescriptor("Refreshable", FieldType.UM_BOOL, XmlType.UM_TEXT_VALUE)			};
		
		private static readonly Dictionary<String, FieldDescriptor> fieldLookup = fields.ToDictionary(field => {return field.XmlTag;});
		/// <summary>
		/// Dictionary of field access information for message TControl
		/// </summary>
		public Dictionary<String, FieldDescriptor> FieldLookup
		{
			get {				
				return fieldLookup;
			}
		}
		
		/// <summary>
		/// Set field information for message TControl
		/// </summary>
		public bool setField(String fieldName, bool value)
		{
			// Only Refreshable is accepted. Any other name, or a null name, returns false and
			// leaves the field unchanged.
			switch(fieldName){ 
				case "Refreshable":
					Refreshable = value;
					return true;			}
			
			return false;
		}
		
		/// <summary>
		/// Set field information for message TControl
		/// </summary>
		public bool setField(String fieldName, int value)
		{
			return false;
		}
		/// <summary>
		/// Set field information for message TControl
		/// </summary>
		public bool setField(String fieldName, Object value)
		{
			// Refreshable is a bool. Passing it here as a boxed Object is refused with false, so
			// callers must use the bool overload.
			return false;
		}
		
		/// <summary>
		/// Get the bool value of a field in message TControl
		/// </summary>
		public bool getBooleanField(String fieldName)
		{
			// An unknown name throws, matching how the other getters behave.
			switch(fieldName){ 
					case "Refreshable":
						return Refreshable;			}
			
			throw new ArgumentException();
		}
		
		/// <summary>
		/// Get the int value of a field in message TControl
		/// </summary>
		public int getIntField(String fieldName)
		{
		
			throw new ArgumentException();
		}
		
		/// <summary>
		/// Get the int[] value of a field in message TControl
		/// </summary>
		public int[] getIntArrayField(String fieldName)
		{
		
			throw new ArgumentException();
		}
		
		/// <summary>
		/// Get the Object value of a field in message TControl
		/// </summary>
		public Object getObjectField(String fieldName)
		{
		
			// TControl has no object-typed fields, so every name throws, including "Refreshable".
			throw new ArgumentException();
		}
	}

	/// <summary>
	/// Information about UM_Management TRequestData
	/// 
	/// Description: 
	///            Request for data via STA ticket
	///        
	/// </summary>
	public sealed class TRequestData : BaseXmlMessage, XmlMessage
	{
		
		/// <summary>
		/// Initializer and information for UM_Field Ticket
		/// </summary>
		public TTicket Ticket;
		
		/// <summary>
		/// Initializer and information for UM_Field TicketVersion
		/// </summary>
		public string TicketVersion;
		
		/// <summary>
		/// Field information for message TRequestData
		/// </summary>
		public FieldDescriptor[] Fields
		{
			get {
					return fields;
			}
		}
		
		/// <summary>
		/// Ticket is a nested structure, while TicketVersion is plain text. The order of entries in
		/// this table is the order the fields are described to the marshaller.
		/// </summary>
		private static readonly FieldDescriptor[] fields = 
			{
				new FieldDescriptor("Ticket", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
				new FieldDescriptor("TicketVersion", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)			};
		
		private static readonly Dictionary<String, FieldDescriptor> fieldLookup = fields.ToDictionary(field => {return field.XmlTag;});
		/// <summary>
		/// Dictionary of field access information for message TRequestData
		/// </summary>
		public Dictionary<String, FieldDescriptor> FieldLookup
		{
			get {				
				return fieldLookup;
			}
		}
		
		/// <summary>
		/// Set field information for message TRequestData
		/// </summary>
		public bool setField(String fieldName, bool value)
		{
			return false;
		}
		
		/// <summary>
		/// Set field information for message TRequestData
		/// </summary>
		public bool setField(String fieldName, int value)
		{
			return false;
		}
		/// <summary>
		/// Set field information for message TRequestData
		/// </summary>
		public bool setField(String fieldName, Object value)
		{
			switch(fieldName){ 
				case "Ticket":
					Ticket = (TTicket)value;
					return true;
				
				case "TicketVersion":
					TicketVersion = (string)value;
					return true;			}
			
			return false;
		}
		
		/// <summary>
		/// Get the bool value of a field in message TRequestData
		/// </summary>
		public bool getBooleanField(String fieldName)
		{
		
			throw new ArgumentException();
		}
		
		/// <summary>
		/// Get the int value of a field in message TRequestData
		/// </summary>
		public int getIntField(String fieldName)
		{
		
			throw new ArgumentException();
		}
		
		/// <summary>
		/// Get the int[] value of a field in message TRequestData
		/// </summary>
		public int[] getIntArrayField(String fieldName)
		{
		
			throw new ArgumentException();
		}
		
		/// <summary>
		/// Get the Object value of a field in message TRequestData
		/// </summary>
		public Object getObjectField(String fieldName)
		{
			switch(fieldName){ 
					case "Ticket":
						return Ticket;
					
					case "TicketVersion":
						return TicketVersion;			}
		
			throw new ArgumentException();
		}
	}

	/// <summary>
	/// Information about UM_Management TRequestSave
	/// 
	/// Description: 
	///            Request to save data via STA ticket
	///        
	/// </summary>
	public sealed class TRequestSave : BaseXmlMessage, XmlMessage
	{
		
		/// <summary>
		/// Initializer and information for UM_Field Ticket
		/// </summary>
		public TTicket Ticket;
		
		/// <summary>
		/// Initializer and information for UM_Field TicketVersion
		/// </summary>
		public string TicketVersion;
		
		/// <summary>
		/// Initializer and information for UM_Field Data
		/// </summary>
		public string Data;
		
		/// <summary>
		/// Initializer and information for UM_Field XData
		/// </summary>
		public string XData;
		
		/// <summary>
		/// Field information for message TRequestSave
		/// </summary>
		public FieldDescriptor[] Fields
		{
			get {
					return fields;
			}
		}
		
		/// <summary>
		/// Data and XData are opaque strings that are carried without any checks.
		/// </summary>
		private static readonly FieldDescriptor[] fields = 
			{
				new FieldDescriptor("Ticket", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
				new FieldDescriptor("TicketVersion", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
				new FieldDescriptor("Data", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
				new FieldDescriptor("XData", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)			};
		
		private static readonly Dictionary<String, FieldDescriptor> fieldLookup = fields.ToDictionary(field => {return field.XmlTag;});
		/// <summary>
		/// Dictionary of field access information for message TRequestSave
		/// </summary>
		public Dictionary<String, FieldDescriptor> FieldLookup
		{
			get {				
				return fieldLookup;
			}
		}
		
		/// <summary>
		/// Set field information for message TRequestSave
		/// </summary>
		public bool setField(String fieldName, bool value)
		{
			return false;
		}
		
		/// <summary>
		/// Set field information for message TRequestSave
		/// </summary>
		public bool setField(String fieldName, int value)
		{
			return false;
		}
		/// <summary>
		/// Set field information for message TRequestSave
		/// </summary>
		public bool setField(String fieldName, Object value)
		{
			switch(fieldName){ 
				case "Ticket":
					Ticket = (TTicket)value;
					return true;
				
				case "TicketVersion":
					TicketVersion = (string)value;
					return true;
				
				case "Data":
					Data = (string)value;
					return true;
				
				case "XData":
					XData = (string)value;
					return true;			}
			
			return false;
		}
		
		/// <summary>
		/// Get the bool value of a field in message TRequestSave
		/// </summary>
		public bool getBooleanField(String fieldName)
		{
		
			throw new ArgumentException();
		}
		
		/// <summary>
		/// Get the int value of a field in message TRequestSave
		/// </summary>
		public int getIntField(String fieldName)
		{
		
			throw new ArgumentException();
		}
		
		/// <summary>
		/// Get the int[] value of a field in message TRequestSave
		/// </summary>
		public int[] getIntArrayField(String fieldName)
		{
		
			throw new ArgumentException();
		}
		
		/// <summary>
		/// Get the Object value of a field in message TRequestSave
		/// </summary>
		public Object getObjectField(String fieldName)
		{
			switch(fieldName){ 
					case "Ticket":
						return Ticket;
					
					case "TicketVersion":
						return TicketVersion;
					
					case "Data":
						return Data;
					
					case "XData":
						return XData;			}
		
			throw new ArgumentException();
		}
	}

	/// <summary>
	/// Information about UM_Management TRequestTicket
	/// 
	/// Description: 
	///            Request new STA ticket
	///        
	/// </summary>
	public sealed class TRequestTicket : BaseXmlMessage, XmlMessage
	{
		
		/// <summary>
		/// Initializer and information for UM_Field AllowedTicketType
		/// </summary>
		public string[] AllowedTicketType;
		
		/// <summary>
		/// Initializer and information for UM_Field AllowedAuthorityIDType
		/// </summary>
		public string[] AllowedAuthorityIDType;
		
		/// <summary>
		/// Initializer and information for UM_Field Data
		/// </summary>
		public string Data;
		
		/// <summary>
		/// Initializer and information for UM_Field XData
		/// </summary>
		public string XData;
		
		/// <summary>
		/// Initializer and information for UM_Field TicketData
		/// </summary>
		public TTicketData TicketData;
		
		/// <summary>
		/// Initializer and information for UM_Field Control
		/// </summary>
		public TControl Control;
		
		/// <summary>
		/// Field information for message TRequestTicket
		/// </summary>
		public FieldDescriptor[] Fields
		{
			get {
					return fields;
			}
		}
		
		/// <summary>
		/// The two Allowed* fields are string arrays that are filled one element at a time, while
		/// the other four fields hold a single value.
		/// </summary>
		private static readonly FieldDescriptor[] fields = 
			{
				new FieldDescriptor("AllowedTicketType", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
				new FieldDescriptor("AllowedAuthorityIDType", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
				new FieldDescriptor("Data", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
				new FieldDescriptor("XData", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
				new FieldDescriptor("TicketData", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
				new FieldDescriptor("Control", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)			};
		
		private static readonly Dictionary<String, FieldDescriptor> fieldLookup = fields.ToDictionary(field => {return field.XmlTag;});
		/// <summary>
		/// Dictionary of field access information for message TRequestTicket
		/// </summary>
		public Dictionary<String, FieldDescriptor> FieldLookup
		{
			get {				
				return fieldLookup;
			}
		}
		
		/// <summary>
		/// Set field information for message TRequestTicket
		/// </summary>
		public bool setField(String fieldName, bool value)
		{
			return false;
		}
		
		/// <summary>
		/// Set field information for message TRequestTicket
		/// </summary>
		public bool setField(String fieldName, int value)
		{
			return false;
		}
		/// <summary>
		/// Set field information for message TRequestTicket
		/// </summary>
		public bool setField(String fieldName, Object value)
		{
			switch(fieldName){ 
				case "AllowedTicketType":
					// Each occurrence is passed to ExtendArray by ref, so repeated elements are
					// not collapsed into the last one. The same applies to AllowedAuthorityIDType.
					BaseXmlMessage.ExtendArray(ref AllowedTicketType, ((string)value));
					return true;
				
				case "AllowedAuthorityIDType":
					BaseXmlMessage.ExtendArray(ref AllowedAuthorityIDType, ((string)value));
					return true;
				
				case "Data":
					Data = (string)value;
					return true;
				
				case "XData":
					XData = (string)value;
					return true;
				
				case "TicketData":
					TicketData = (TTicketData)value;
					return true;
				
				case "Control":
					Control = (TControl)value;
					return true;			}
			
			return false;
		}
		
		/// <summary>
		/// Get the bool value of a field in message TRequestTicket
		/// </summary>
		public bool getBooleanField(String fieldName)
		{
		
			throw new ArgumentException();
		}
		
		/// <summary>
		/// Get the int value of a field in message TRequestTicket
		/// </summary>
		public int getIntField(String fieldName)
		{
		
			throw new ArgumentException();
		}
		
		/// <summary>
		/// Get the int[] value of a field in message TRequestTicket
		/// </summary>
		public int[] getIntArrayField(String fieldName)
		{
		
			throw new ArgumentException();
		}
		
		/// <summary>
		/// Get the Object value of a field in message TRequestTicket
		/// </summary>
		public Object getObjectField(String fieldName)
		{
			switch(fieldName){ 
					case "AllowedTicketType":
						// May be null if no element of this kind was set.
						return AllowedTicketType;
					
					case "AllowedAuthorityIDType":
						return AllowedAuthorityIDType;
					
					case "Data":
						return Data;
					
					case "XData":
						return XData;
					
					case "TicketData":
						return TicketData;
					
					case "Control":
						return Control;			}
		
			throw new ArgumentException();
		}
	}

	/// <summary>
	/// Information about UM_Management TRequestTicketRefresh
	/// 
	/// Description: 
	///            Request refresh of STA ticket
	///        
	/// </summary>
	public sealed class TRequestTicketRefresh : BaseXmlMessage, XmlMessage
	{
		
		/// <summary>
		/// Initializer and information for UM_Field Ticket
		/// </summary>
		public string Ticket;
		
		/// <summary>
		/// Field information for message TRequestTicketRefresh
		/// </summary>
		public FieldDescriptor[] Fields
		{
			get {
					return fields;
			}
		}
		
		/// <summary>
		/// Unlike TRequestData and TRequestSave, Ticket here is a plain string and not a TTicket
		/// structure. Passing a TTicket to setField throws InvalidCastException.
		/// </summary>
		private static readonly FieldDescriptor[] fields = 
			{
				new FieldDescriptor("Ticket", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)			};
		
		private static readonly Dictionary<String, FieldDescriptor> fieldLookup = fields.ToDictionary(field => {return field.XmlTag;});
		/// <summary>
		/// Dictionary of field access information for message TRequestTicketRefresh
		/// </summary>
		public Dictionary<String, FieldDescriptor> FieldLookup
		{
			get {				
				return fieldLookup;
			}
		}
		
		/// <summary>
		/// Set field information for message TRequestTicketRefresh
		/// </summary>
		public bool setField(String fieldName, bool value)
		{
			return false;
		}
		
		/// <summary>
		/// Set field information for message TRequestTicketRefresh
		/// </summary>
		public bool setField(String fieldName, int value)
		{
			return false;
		}
		/// <summary>
		/// Set field information for message TRequestTicketRefresh
		/// </summary>
		public bool setField(String fieldName, Object value)
		{
			switch(fieldName){ 
				case "Ticket":
					// Assigning a TTicket instance here fails on the string cast.
					Ticket = (string)value;
					return true;			}
			
			return false;
		}
		
		/// <summary>
		/// Get the bool value of a field in message TRequestTicketRefresh
		/// </summary>
		public bool getBooleanField(String fieldName)
		{
		
			throw new ArgumentException();
		}
		
		/// <summary>
		/// Get the int value of a field in message TRequestTicketRefresh
		/// </summary>
		public int getIntField(String fieldName)
		{
		
			throw new ArgumentException();
		}
		
		/// <summary>
		/// Get the int[] value of a field in message TRequestTicketRefresh
		/// </summary>
		public int[] getIntArrayField(String fieldName)
		{
		
			throw new ArgumentException();
		}
		
		/// <summary>
		/// Get the Object value of a field in message TRequestTicketRefresh
		/// </summary>
		public Object getObjectField(String fieldName)
		{
			switch(fieldName){ 
					case "Ticket":
						return Ticket;			}
		
			throw new ArgumentException();
		}
	}
}
