/*
 * Represents a host id element with a type attribute and the element's own value in HostId. Values
 * go in by name through setField(string, Object) and come out through getObjectField. Both methods
 * check the same two names that the static descriptors list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
	//Generated class corresponding to Xml tag value: HostId
	//from Schema file: xmldata/dtd/v4/NFuseProtocol.xsd 
	public sealed class THostId : BaseXmlMessage, XmlMessage {
		
		public String type;
		public String HostId;
		
		private static readonly FieldDescriptor[] fields = { 
			new FieldDescriptor ( "type", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE) , 
			new FieldDescriptor ( "HostId", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE) };
		public FieldDescriptor[] Fields { get { return fields; } }
		
		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
		public Dictionary<string, FieldDescriptor> FieldLookup {  get { return fieldLookup; } }
		
		/// <summary>
		/// No field here is boolean or integer, so this overload and the int one below return false
		/// for every name, signalling that nothing was stored.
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
			
			if("HostId".Equals(fieldName)){
				HostId = (String)value;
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
		/// Matching is case-sensitive, so "hostid" misses both tests and throws ArgumentException.
		/// </summary>
		public Object getObjectField(string fieldName){
			if("type".Equals(fieldName))
				return type;			
				
			if("HostId".Equals(fieldName))
				return HostId;			
			throw new ArgumentException();
		}
		
		
		
	
	}
	
}
