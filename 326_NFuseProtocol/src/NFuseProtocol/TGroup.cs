/*
 * Holds a group element: a repeatable GroupName text value and one nested Domain structure, both
 * listed in a two-entry static descriptor table. Callers set and read them by name through the
 * object overloads. The bool and int overloads return false or throw for every name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
	//Generated class corresponding to Xml tag value: Group
	//from Schema file: xmldata/dtd/v4/NFuseProtocol.xsd 
	public sealed class TGroup : BaseXmlMessage, XmlMessage {
		
		public String[] GroupName;
		public TDomain Domain;
		
		private static readonly FieldDescriptor[] fields = { 
			new FieldDescriptor ( "GroupName", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE) , 
			new FieldDescriptor ( "Domain", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME) };
		public FieldDescriptor[] Fields { get { return fields; } }
		
		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
		public Dictionary<string, FieldDescriptor> FieldLookup {  get { return fieldLookup; } }
		
		public bool setField(string fieldName, bool value){
			return false;
		}
		
		public bool setField(string fieldName, int value){
			return false;
		}
		
		public bool setField(string fieldName, Object value){
			if("GroupName".Equals(fieldName)){
				// The array field is passed by ref, so the helper can swap in a new array instead
				// of overwriting the field as the Domain branch does.
				ExtendArray<String>(ref GroupName, (String)value);
				return true;
			}	
			
			if("Domain".Equals(fieldName)){
				// Domain must arrive as an already built TDomain; any other non-null type fails
				// the cast with InvalidCastException.
				Domain = (TDomain)value;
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
		/// Returns the field's own array reference, or null before any GroupName has been set.
		/// </summary>
		public Object getObjectField(string fieldName){
			if("GroupName".Equals(fieldName))
				return GroupName;			
				
			if("Domain".Equals(fieldName))
				return Domain;			
			throw new ArgumentException();
		}
		
		
		
	
	}
	
}
