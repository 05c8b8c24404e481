/*
 * Wraps a ticket type element: a type attribute and the element text, held as strings. It exposes
 * a static descriptor table and tag lookup and handles reads and writes by name through the Object
 * overloads, refusing every name on the Boolean and int paths.
 */
using System;
using System.Collections.Generic;
using com.obrotro.xml.rt;
using System.Linq;
namespace NFuseProtocol {
  public sealed class TTicketType : BaseXmlMessage, XmlMessage{

    private static FieldDescriptor[] fields = {
            new FieldDescriptor("type", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE) ,
            new FieldDescriptor("TicketType", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
        };

    private static Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

    public string type;

    public string TicketType;

    public FieldDescriptor[] Fields { get { return fields; } }

    public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

    public bool setField(String fieldName, Boolean value) {

      return false;
    }

    public bool setField(String fieldName, int value) {
      return false;
    }

    /// <summary>
    /// Setting "TicketType" twice keeps only the second value; a null value clears the field.
    /// </summary>
    public bool setField(String fieldName, Object value) {
      if("type".Equals(fieldName)) {
        type = (String) value;
        return true;
      }
      if("TicketType".Equals(fieldName)) {
        TicketType = (String) value;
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
    /// Unknown names throw ArgumentException instead of returning null, so a null result always
    /// means a known but unset field.
    /// </summary>
    public Object getObjectField(String fieldName) {
      if("type".Equals(fieldName)) {
        return type;
      }
      if("TicketType".Equals(fieldName)) {
        return TicketType;
      }
      throw new ArgumentException();
    }
  }
}
