/*
 * Holds one client address: an addresstype attribute and the element's own text, both kept as
 * strings. A static descriptor table tells which XML part feeds each field. Access by name goes
 * through setField(String, Object) and getObjectField, the only members that recognise any name;
 * the Boolean and int paths refuse them all.
 */
using System;
using System.Collections.Generic;
using com.obrotro.xml.rt;
using System.Linq;
namespace MachineControlProtocol {
  public sealed class TClientAddress : BaseXmlMessage, XmlMessage{

    private static FieldDescriptor[] fields = {
            new FieldDescriptor("addresstype", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE) ,
            new FieldDescriptor("ClientAddress", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
        };

    /// <summary>
    /// Built once for the type; if two descriptors shared an XmlTag, ToDictionary would throw on
    /// first use of the class.
    /// </summary>
    private static Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

    public string addresstype;

    public string ClientAddress;

    public FieldDescriptor[] Fields { get { return fields; } }

    public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

    public bool setField(String fieldName, Boolean value) {

      return false;
    }

    public bool setField(String fieldName, int value) {
      return false;
    }

    public bool setField(String fieldName, Object value) {
      // Names compare case-sensitively, so "AddressType" or null returns false; a non-string value
      // fails the cast with InvalidCastException.
      if("addresstype".Equals(fieldName)) {
        addresstype = (String) value;
        return true;
      }
      if("ClientAddress".Equals(fieldName)) {
        ClientAddress = (String) value;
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

    public Object getObjectField(String fieldName) {
      if("addresstype".Equals(fieldName)) {
        return addresstype;
      }
      if("ClientAddress".Equals(fieldName)) {
        return ClientAddress;
      }
      throw new ArgumentException();
    }
  }
}
