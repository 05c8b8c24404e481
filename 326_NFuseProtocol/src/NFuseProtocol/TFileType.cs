/*
 * Holds one file-type element as public fields and lets callers set and read those fields by name,
 * using a fixed static descriptor table. Three descriptors are attributes and four are text
 * values. FileExtension and MimeType are typed as string arrays, so they go through an array
 * helper instead of being overwritten. Writes go through setField(string, Object) and reads
 * through getObjectField. No field is boolean or integer, so the bool and int setters always
 * return false and the matching getters always throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
	public sealed class TFileType : BaseXmlMessage, XmlMessage {
		
		public String name;
		public String isdefault;
		public String overwrite;
		public String Description;
		public String[] FileExtension;
		public String[] MimeType;
		public String Parameters;
		
		/// <summary>
		/// Static and shared by every instance, so Fields hands every caller the same array;
		/// changing an element of it changes the table for all objects of this type.
		/// </summary>
		private static readonly FieldDescriptor[] fields = { 
			new FieldDescriptor ( "name", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE) , 
			new FieldDescriptor ( "isdefault", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE) , 
			new FieldDescriptor ( "overwrite", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE) , 
			new FieldDescriptor ( "Description", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE) , 
			new FieldDescriptor ( "FileExtension", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE) , 
			new FieldDescriptor ( "MimeType", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE) , 
			new FieldDescriptor ( "Parameters", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE) };
		public FieldDescriptor[] Fields { get { return fields; } }
		
		/// <summary>
		/// Static initializers run in textual order, so this line must stay below fields, because
		/// ToDictionary over a still-null array would throw. A repeated XmlTag would also make it
		/// throw when the type first initializes.
		/// </summary>
		private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
		public Dictionary<string, FieldDescriptor> FieldLookup {  get { return fieldLookup; } }
		
		public bool setField(string fieldName, bool value){
			return false;
		}
		
		public bool setField(string fieldName, int value){
			return false;
		}
		
		/// <summary>
		/// Names are compared case-sensitively against literals, so a null or unknown name falls
		/// through to false. A non-string value in a matching branch throws InvalidCastException at
		/// the cast, while null passes the cast and is stored.
		/// </summary>
		public bool setField(string fieldName, Object value){
			if("name".Equals(fieldName)){
				name = (String)value;
				return true;
			}	
			
			if("isdefault".Equals(fieldName)){
				isdefault = (String)value;
				return true;
			}	
			
			if("overwrite".Equals(fieldName)){
				overwrite = (String)value;
				return true;
			}	
			
			if("Description".Equals(fieldName)){
				Description = (String)value;
				return true;
			}	
			
			// Unlike the scalar branches, which overwrite the field on every call, the array
			// fields are passed by ref, so ExtendArray can replace the field's array reference.
			if("FileExtension".Equals(fieldName)){
				ExtendArray<String>(ref FileExtension, (String)value);
				return true;
			}	
			
			if("MimeType".Equals(fieldName)){
				ExtendArray<String>(ref MimeType, (String)value);
				return true;
			}	
			
			if("Parameters".Equals(fieldName)){
				Parameters = (String)value;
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
				
		
		public Object getObjectField(string fieldName){
			if("name".Equals(fieldName))
				return name;			
				
			if("isdefault".Equals(fieldName))
				return isdefault;			
				
			if("overwrite".Equals(fieldName))
				return overwrite;			
				
			if("Description".Equals(fieldName))
				return Description;			
				
			if("FileExtension".Equals(fieldName))
				return FileExtension;			
				
			if("MimeType".Equals(fieldName))
				return MimeType;			
				
			if("Parameters".Equals(fieldName))
				return Parameters;			
			throw new ArgumentException();
		}
		
		
		
	
	}
	
}
