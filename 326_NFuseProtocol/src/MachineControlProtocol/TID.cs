/*
 * Represents one ID element as a type attribute and the ID text, both strings. TCredentials keeps
 * several of these in an array; this class itself holds exactly one pair.
 */
using System;
using System.Collections.Generic;
using com.obrotro.xml.rt;
using System.Linq;
namespace MachineControlProtocol {
  public sealed class TID : BaseXmlMessage, XmlMessage{

    private static FieldDescriptor[] fields = {
            new FieldDescriptor("type", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE) ,
            new FieldDescriptor("ID", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
        };

    /// <summary>
    /// Built when the type is first used and shared by all instances.
    /// </summary>
    private static Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

    public string type;

    public string ID;

    public FieldDescriptor[] Fields { get { return fields; } }

    public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

    public bool setField(String fieldName, Boolean value) {

      return false;
    }

    public bool setField(String fieldName, int value) {
      return false;
    }

    /// <summary>
    /// A null value is stored as null, since a cast of null to String succeeds; any other
    /// non-string throws InvalidCastException.
    /// </summary>
    public bool setField(String fieldName, Object value) {
      if("type".Equals(fieldName)) {
        type = (String) value;
        return true;
      }
      if("ID".Equals(fieldName)) {
        ID = (String) value;
        return true;
      }
      return false;
    }

    public bool getBooleanField(String fieldName) {
      throw new ArgumentException();
    }

    public int getIntField(String fieldName) {
      throw new ArgumentException();
    }

    public int[] getIntArrayField(String fieldName) {
      throw new ArgumentException();
    }

    /// <summary>
    /// Only "type" and "ID" are recognised; anything else, null included, throws ArgumentException
    /// rather than returning null.
    /// </summary>
    public Object getObjectField(String fieldName) {
      if("type".Equals(fieldName)) {
        return type;
      }
      if("ID".Equals(fieldName)) {
        return ID;
      }
      throw new ArgumentException();
    }
  }
}
