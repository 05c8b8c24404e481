/*
 * Holds an error element: a type attribute plus the element's own value in the MPSError field.
 * Both are strings, written by name through setField(string, Object) and read back through
 * getObjectField. The bool and int accessors return false or throw for every name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
	//Generated class corresponding to Xml tag value: MPSError
	//from Schema file: xmldata/dtd/v4/NFuseProtocol.xsd 
	public sealed class TMPSError : BaseXmlMessage, XmlMessage {
		
		public String type;
		public String MPSError;
		
		private static readonly FieldDescriptor[] fields = { 
			new FieldDescriptor ( "type", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE) , 
			new FieldDescriptor ( "MPSError", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE) };
		public FieldDescriptor[] Fields { get { return fields; } }
		
		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
		public Dictionary<string, FieldDescriptor> FieldLookup {  get { return fieldLookup; } }
		
		/// <summary>
		/// This overload and the int one below always return false, since neither field has a
		/// boolean or integer type.
		/// </summary>
		public bool setField(string fieldName, bool value){
			return false;
		}
		
		public bool setField(string fieldName, int value){
			return false;
		}
		
		/// <summary>
		/// An unknown name returns false and leaves both fields as they were; a non-string value
		/// throws InvalidCastException.
		/// </summary>
		public bool setField(string fieldName, Object value){
			if("type".Equals(fieldName)){
				type = (String)value;
				return true;
			}	
			
			if("MPSError".Equals(fieldName)){
				MPSError = (String)value;
				return true;
			}	
			return false;
		}
	
				
		public bool getBooleanField(string fieldName){
			throw new ArgumentException();
		} 
	
		public int getIntField(string fieldName){
			throw new ArgumentException();
		} 
		
		public int[] getIntArrayField(string fieldName){
			throw new ArgumentException();
		} 
				
		
		/// <summary>
		/// Returns null for an unset field; any name other than type or MPSError throws
		/// ArgumentException.
		/// </summary>
		public Object getObjectField(string fieldName){
			if("type".Equals(fieldName))
				return type;			
				
			if("MPSError".Equals(fieldName))
				return MPSError;			
			throw new ArgumentException();
		}
		
		
		
	
	}
	
}
