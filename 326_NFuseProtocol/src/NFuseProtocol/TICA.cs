/*
 * Has the same shape as THTML, but for an ICA element: two string attributes, addresstype and
 * protocol, and the element's value in the ICA field. Each of the three is set and read by name
 * through the object overloads. The bool and int accessors return false or throw for every name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
	//Generated class corresponding to Xml tag value: ICA
	//from Schema file: xmldata/dtd/v4/NFuseProtocol.xsd 
	public sealed class TICA : BaseXmlMessage, XmlMessage {
		
		public String addresstype;
		public String protocol;
		public String ICA;
		
		/// <summary>
		/// The order of these entries is the order Fields returns; fieldLookup gives keyed access
		/// to the same descriptor objects.
		/// </summary>
		private static readonly FieldDescriptor[] fields = { 
			new FieldDescriptor ( "addresstype", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE) , 
			new FieldDescriptor ( "protocol", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE) , 
			new FieldDescriptor ( "ICA", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE) };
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
		/// A non-string value for a known name throws InvalidCastException before any field
		/// changes; an unknown name returns false with nothing changed.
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
			
			if("ICA".Equals(fieldName)){
				ICA = (String)value;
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
		/// Returns null for a field that has not been set yet and throws ArgumentException for any
		/// name outside the three listed.
		/// </summary>
		public Object getObjectField(string fieldName){
			if("addresstype".Equals(fieldName))
				return addresstype;			
				
			if("protocol".Equals(fieldName))
				return protocol;			
				
			if("ICA".Equals(fieldName))
				return ICA;			
			throw new ArgumentException();
		}
		
		
		
	
	}
	
}
