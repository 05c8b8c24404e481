/*
 * Represents a video type element: a Boolean minimum attribute and the element text as a string.
 * Unlike the string-only records, the flag goes through the Boolean overloads while the text goes
 * through the Object overloads, so each name is recognised by only one overload pair.
 */
using System;
using System.Collections.Generic;
using com.obrotro.xml.rt;
using System.Linq;
namespace NFuseProtocol {
  public sealed class TVideoType : BaseXmlMessage, XmlMessage{

    private static FieldDescriptor[] fields = {
            new FieldDescriptor("minimum", FieldType.UM_BOOL, XmlType.UM_ATTRIBUTE) ,
            new FieldDescriptor("VideoType", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
        };

    private static Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

    public bool minimum;

    public string VideoType;

    public FieldDescriptor[] Fields { get { return fields; } }

    public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

    /// <summary>
    /// setField("minimum", true) sets the flag and returns true; the same call with a boxed true
    /// goes to the Object overload and returns false.
    /// </summary>
    public bool setField(String fieldName, Boolean value) {
      if("minimum".Equals(fieldName)) {
        minimum = value;
        return true;
      }
      return false;
    }

    public bool setField(String fieldName, int value) {
      return false;
    }

    public bool setField(String fieldName, Object value) {
      if("VideoType".Equals(fieldName)) {
        VideoType = (String) value;
        return true;
      }
      return false;
    }

    public bool getBooleanField(String fieldName) {
      if("minimum".Equals(fieldName)) {
        return minimum;
      }
      throw new ArgumentException();
    }

    public int getIntField(String fieldName) {
      throw new ArgumentException();
    }

    public int[] getIntArrayField(String fieldName) {
      throw new ArgumentException();
    }

    /// <summary>
    /// Asking here for "minimum" throws ArgumentException; read it with getBooleanField.
    /// </summary>
    public Object getObjectField(String fieldName) {
      if("VideoType".Equals(fieldName)) {
        return VideoType;
      }
      throw new ArgumentException();
    }
  }
}
