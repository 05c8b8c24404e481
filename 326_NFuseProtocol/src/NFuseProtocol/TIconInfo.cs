/*
 * Collects the IconType children of an icon info element into one array. Each call to setField
 * with the name IconType passes a built TIconType, together with the array field by ref, to
 * ExtendArray. getObjectField returns the array as it then stands, or null before anything was
 * added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
	//Generated class corresponding to Xml tag value: IconInfo
	//from Schema file: xmldata/dtd/v4/NFuseProtocol.xsd 
	public sealed class TIconInfo : BaseXmlMessage, XmlMessage {
		
		public TIconType[] IconType;
		
		private static readonly FieldDescriptor[] fields = { 
			new FieldDescriptor ( "IconType", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME) };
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
		/// A value of another type fails the cast with InvalidCastException, while null passes the
		/// cast and reaches ExtendArray.
		/// </summary>
		public bool setField(string fieldName, Object value){
			if("IconType".Equals(fieldName)){
				ExtendArray<TIconType>(ref IconType, (TIconType)value);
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
		/// Returns the live field reference, not a snapshot, so a later setField may replace what
		/// the field points to.
		/// </summary>
		public Object getObjectField(string fieldName){
			if("IconType".Equals(fieldName))
				return IconType;			
			throw new ArgumentException();
		}
		
		
		
	
	}
	
}
