/*
 * Holds a name element with four optional text children and one nested SessionName structure, all
 * kept as plain public fields. A caller stores each piece by name through setField(string, Object)
 * and reads it back through getObjectField. Both methods use the same five names as the static
 * descriptor table. Only the object overloads do anything: the bool and int setters return false
 * and the matching getters throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
	//Generated class corresponding to Xml tag value: Name
	//from Schema file: xmldata/dtd/v4/NFuseProtocol.xsd 
	public sealed class TName : BaseXmlMessage, XmlMessage {
		
		public String UnspecifiedName;
		public String ServerName;
		public String ServerFarmName;
		public String AppName;
		public TSessionName SessionName;
		
		/// <summary>
		/// Four entries are text values and the last is a struct identified by element name; this
		/// order is the order Fields hands back.
		/// </summary>
		private static readonly FieldDescriptor[] fields = { 
			new FieldDescriptor ( "UnspecifiedName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE) , 
			new FieldDescriptor ( "ServerName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE) , 
			new FieldDescriptor ( "ServerFarmName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE) , 
			new FieldDescriptor ( "AppName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE) , 
			new FieldDescriptor ( "SessionName", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME) };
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
		/// Each call sets only the field whose name matches and clears none of the others, so
		/// setting ServerName and then AppName leaves both filled.
		/// </summary>
		public bool setField(string fieldName, Object value){
			if("UnspecifiedName".Equals(fieldName)){
				UnspecifiedName = (String)value;
				return true;
			}	
			
			if("ServerName".Equals(fieldName)){
				ServerName = (String)value;
				return true;
			}	
			
			if("ServerFarmName".Equals(fieldName)){
				ServerFarmName = (String)value;
				return true;
			}	
			
			if("AppName".Equals(fieldName)){
				AppName = (String)value;
				return true;
			}	
			
			// SessionName must arrive as an already built TSessionName; another non-null type
			// fails the cast with InvalidCastException.
			if("SessionName".Equals(fieldName)){
				SessionName = (TSessionName)value;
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
		/// A child that was never set reads back as null; a name outside the five listed throws
		/// ArgumentException.
		/// </summary>
		public Object getObjectField(string fieldName){
			if("UnspecifiedName".Equals(fieldName))
				return UnspecifiedName;			
				
			if("ServerName".Equals(fieldName))
				return ServerName;			
				
			if("ServerFarmName".Equals(fieldName))
				return ServerFarmName;			
				
			if("AppName".Equals(fieldName))
				return AppName;			
				
			if("SessionName".Equals(fieldName))
				return SessionName;			
			throw new ArgumentException();
		}
		
		
		
	
	}
	
}
