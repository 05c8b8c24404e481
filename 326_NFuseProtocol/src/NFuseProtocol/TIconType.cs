/*
 * Describes one icon variant with three string attributes: size, bpp and format. All three are set
 * and read by name through the object overloads, matched case-sensitively against the static
 * descriptor table. The bool and int accessors return false or throw for every name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
	//Generated class corresponding to Xml tag value: IconType
	//from Schema file: xmldata/dtd/v4/NFuseProtocol.xsd 
	public sealed class TIconType : BaseXmlMessage, XmlMessage {
		
		/// <summary>
		/// Size and bpp are strings here, unlike the int fields of the same names in TIconData.
		/// Passing them to the int setter returns false, and getIntField throws for them.
		/// </summary>
		public String size;
		public String bpp;
		public String format;
		
		private static readonly FieldDescriptor[] fields = { 
			new FieldDescriptor ( "size", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE) , 
			new FieldDescriptor ( "bpp", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE) , 
			new FieldDescriptor ( "format", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE) };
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
			if("size".Equals(fieldName)){
				size = (String)value;
				return true;
			}	
			
			if("bpp".Equals(fieldName)){
				bpp = (String)value;
				return true;
			}	
			
			if("format".Equals(fieldName)){
				format = (String)value;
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
		/// A never-set attribute reads back as null; an unknown name throws ArgumentException.
		/// </summary>
		public Object getObjectField(string fieldName){
			if("size".Equals(fieldName))
				return size;			
				
			if("bpp".Equals(fieldName))
				return bpp;			
				
			if("format".Equals(fieldName))
				return format;			
			throw new ArgumentException();
		}
		
		
		
	
	}
	
}
