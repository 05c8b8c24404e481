/*
 * Carries an HTML element's two string attributes, addresstype and protocol, plus the element's
 * own value in the HTML field. Callers set and read these three by name through the object
 * overloads, matched against the names in the static descriptor table. Every other accessor
 * returns false or throws ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
	//Generated class corresponding to Xml tag value: HTML
	//from Schema file: xmldata/dtd/v4/NFuseProtocol.xsd 
	public sealed class THTML : BaseXmlMessage, XmlMessage {
		
		public String addresstype;
		public String protocol;
		public String HTML;
		
		/// <summary>
		/// The third entry is marked as the current element's value, not a child text node, so the
		/// HTML field holds the element's own content.
		/// </summary>
		private static readonly FieldDescriptor[] fields = { 
			new FieldDescriptor ( "addresstype", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE) , 
			new FieldDescriptor ( "protocol", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE) , 
			new FieldDescriptor ( "HTML", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE) };
		public FieldDescriptor[] Fields { get { return fields; } }
		
		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
		public Dictionary<string, FieldDescriptor> FieldLookup {  get { return fieldLookup; } }
		
		public bool setField(string fieldName, bool value){
			return false;
		}
		
		public bool setField(string fieldName, int value){
			return false;
		}
		
		/// <summary>
		/// Each match overwrites the earlier value; a non-string value throws InvalidCastException
		/// at the cast.
		/// </summary>
		public bool setField(string fieldName, Object value){
			if("addresstype".Equals(fieldName)){
				addresstype = (String)value;
				return true;
			}	
			
			if("protocol".Equals(fieldName)){
				protocol = (String)value;
				return true;
			}	
			
			if("HTML".Equals(fieldName)){
				HTML = (String)value;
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
		/// Unset fields read back as null. An unknown name throws instead, so a caller can tell a
		/// missing value from a wrong name.
		/// </summary>
		public Object getObjectField(string fieldName){
			if("addresstype".Equals(fieldName))
				return addresstype;			
				
			if("protocol".Equals(fieldName))
				return protocol;			
				
			if("HTML".Equals(fieldName))
				return HTML;			
			throw new ArgumentException();
		}
		
		
		
	
	}
	
}
