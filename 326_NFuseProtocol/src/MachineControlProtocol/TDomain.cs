/*
 * Holds a domain element as two strings: its type attribute and its own text. Writes and reads go
 * by field name through the Object overloads, which match "type" and "Domain" exactly; the Boolean
 * and int overloads refuse every name.
 */
using System;
using System.Collections.Generic;
using com.obrotro.xml.rt;
using System.Linq;
namespace MachineControlProtocol {
  public sealed class TDomain : BaseXmlMessage, XmlMessage{

    private static FieldDescriptor[] fields = {
            new FieldDescriptor("type", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE) ,
            new FieldDescriptor("Domain", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
        };

    /// <summary>
    /// Shared by all instances and keyed by each descriptor's XmlTag, so a lookup by tag finds the
    /// matching descriptor without scanning the array.
    /// </summary>
    private static Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

    public string type;

    public string Domain;

    public FieldDescriptor[] Fields { get { return fields; } }

    public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

    public bool setField(String fieldName, Boolean value) {

      return false;
    }

    public bool setField(String fieldName, int value) {
      return false;
    }

    public bool setField(String fieldName, Object value) {
      if("type".Equals(fieldName)) {
        type = (String) value;
        return true;
      }
      if("Domain".Equals(fieldName)) {
        Domain = (String) value;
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
    /// An unknown or null name throws ArgumentException here, while setField reports the same case
    /// by returning false.
    /// </summary>
    public Object getObjectField(String fieldName) {
      if("type".Equals(fieldName)) {
        return type;
      }
      if("Domain".Equals(fieldName)) {
        return Domain;
      }
      throw new ArgumentException();
    }
  }
}
