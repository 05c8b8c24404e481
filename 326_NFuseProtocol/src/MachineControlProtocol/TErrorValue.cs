/*
 * Carries an error value element: a type attribute plus the element text, both strings. The
 * descriptor table and its tag lookup describe where each comes from, and the Object-based
 * setField and getObjectField are the way in and out by name.
 */
using System;
using System.Collections.Generic;
using com.obrotro.xml.rt;
using System.Linq;
namespace MachineControlProtocol {
  public sealed class TErrorValue : BaseXmlMessage, XmlMessage{

    private static FieldDescriptor[] fields = {
            new FieldDescriptor("type", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE) ,
            new FieldDescriptor("ErrorValue", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
        };

    private static Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

    public string type;

    public string ErrorValue;

    public FieldDescriptor[] Fields { get { return fields; } }

    public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

    /// <summary>
    /// No field here is Boolean or int, so both typed setters return false for any name and the
    /// matching getters throw.
    /// </summary>
    public bool setField(String fieldName, Boolean value) {

      return false;
    }

    public bool setField(String fieldName, int value) {
      return false;
    }

    /// <summary>
    /// For example setField("ErrorValue", "x") stores "x" and returns true, while
    /// setField("errorvalue", "x") returns false because the match is case-sensitive.
    /// </summary>
    public bool setField(String fieldName, Object value) {
      if("type".Equals(fieldName)) {
        type = (String) value;
        return true;
      }
      if("ErrorValue".Equals(fieldName)) {
        ErrorValue = (String) value;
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
      if("type".Equals(fieldName)) {
        return type;
      }
      if("ErrorValue".Equals(fieldName)) {
        return ErrorValue;
      }
      throw new ArgumentException();
    }
  }
}
