/*
 * Holds one icon's data: the integer attributes size and bpp, a format string, and the element
 * value in IconData. Integer attributes go through setField(string, int) and getIntField, and
 * string fields through the object overloads. A name therefore works only with the overload that
 * matches its type. This is the one file here where the int accessors do real work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
	//Generated class corresponding to Xml tag value: IconData
	//from Schema file: xmldata/dtd/v4/NFuseProtocol.xsd 
	public sealed class TIconData : BaseXmlMessage, XmlMessage {
		
		public int size;
		public int bpp;
		public String format;
		public String IconData;
		
		/// <summary>
		/// Unlike TIconType, size and bpp are typed UM_INT here, which is why they sit in the int
		/// overloads instead of the object one.
		/// </summary>
		private static readonly FieldDescriptor[] fields = { 
			new FieldDescriptor ( "size", FieldType.UM_INT, XmlType.UM_ATTRIBUTE) , 
			new FieldDescriptor ( "bpp", FieldType.UM_INT, XmlType.UM_ATTRIBUTE) , 
			new FieldDescriptor ( "format", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE) , 
			new FieldDescriptor ( "IconData", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE) };
		public FieldDescriptor[] Fields { get { return fields; } }
		
		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
		public Dictionary<string, FieldDescriptor> FieldLookup {  get { return fieldLookup; } }
		
		public bool setField(string fieldName, bool value){
			return false;
		}
		
		/// <summary>
		/// For example, setField("size", 32) stores 32 and returns true, while setField("size",
		/// (object)"32") goes to the object overload, which knows only format and IconData, and
		/// returns false.
		/// </summary>
		public bool setField(string fieldName, int value){
			if("size".Equals(fieldName)){
				size = value;
				return true;
			}	
			
			if("bpp".Equals(fieldName)){
				bpp = value;
				return true;
			}	
			return false;
		}
		
		public bool setField(string fieldName, Object value){
			if("format".Equals(fieldName)){
				format = (String)value;
				return true;
			}	
			
			if("IconData".Equals(fieldName)){
				IconData = (String)value;
				return true;
			}	
			return false;
		}
	
				
		public bool getBooleanField(string fieldName){
			throw new ArgumentException();
		} 
	
		/// <summary>
		/// An unset size or bpp reads back as 0, the int default, so a zero can't be told apart
		/// from a missing attribute.
		/// </summary>
		public int getIntField(string fieldName){
			if("size".Equals(fieldName))
				return size;
				
			if("bpp".Equals(fieldName))
				return bpp;
			throw new ArgumentException();
		} 
		
		public int[] getIntArrayField(string fieldName){
			throw new ArgumentException();
		} 
				
		
		public Object getObjectField(string fieldName){
			if("format".Equals(fieldName))
				return format;			
				
			if("IconData".Equals(fieldName))
				return IconData;			
			throw new ArgumentException();
		}
		
		
		
	
	}
	
}
