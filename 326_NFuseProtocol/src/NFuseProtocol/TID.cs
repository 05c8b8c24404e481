/*
 * Holds an ID element: a type attribute plus the element's own value in ID. Both are strings, set
 * through setField(string, Object) and read through getObjectField by exact, case-sensitive name.
 * The bool and int accessors have no fields to serve, so they return false or throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
	//Generated class corresponding to Xml tag value: ID
	//from Schema file: xmldata/dtd/v4/NFuseProtocol.xsd 
	public sealed class TID : BaseXmlMessage, XmlMessage {
		
		public String type;
		public String ID;
		
		private static readonly FieldDescriptor[] fields = { 
			new FieldDescriptor ( "type", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE) , 
			new FieldDescriptor ( "ID", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE) };
		public FieldDescriptor[] Fields { get { return fields; } }
		
		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
		public Dictionary<string, FieldDescriptor> FieldLookup {  get { return fieldLookup; } }
		
		/// <summary>
		/// This overload and the int one below always return false, since neither field is boolean
		/// or integer.
		/// </summary>
		public bool setField(string fieldName, bool value){
			return false;
		}
		
		public bool setField(string fieldName, int value){
			return false;
		}
		
		public bool setField(string fieldName, Object value){
			if("type".Equals(fieldName)){
				type = (String)value;
				return true;
			}	
			
			if("ID".Equals(fieldName)){
				ID = (String)value;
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
		/// Returns null if the field was never set; any name other than type or ID throws
		/// ArgumentException.
		/// </summary>
		public Object getObjectField(string fieldName){
			if("type".Equals(fieldName))
				return type;			
				
			if("ID".Equals(fieldName))
				return ID;			
			throw new ArgumentException();
		}
		
		
		
	
	}
	
}
