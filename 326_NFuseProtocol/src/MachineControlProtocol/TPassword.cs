/*
 * Stores a password element as two strings: the encoding attribute and the element text. The class
 * does no decoding or checking of either value. TCredentials holds one of these as its Password
 * field, and access by name goes through the Object overloads only.
 */
using System;
using System.Collections.Generic;
using com.obrotro.xml.rt;
using System.Linq;
namespace MachineControlProtocol {
  public sealed class TPassword : BaseXmlMessage, XmlMessage{

    private static FieldDescriptor[] fields = {
            new FieldDescriptor("encoding", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE) ,
            new FieldDescriptor("Password", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
        };

    private static Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

    public string encoding;

    public string Password;

    public FieldDescriptor[] Fields { get { return fields; } }

    public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

    /// <summary>
    /// Always false, since neither field is Boolean.
    /// </summary>
    public bool setField(String fieldName, Boolean value) {

      return false;
    }

    public bool setField(String fieldName, int value) {
      return false;
    }

    /// <summary>
    /// The match is ordinal and case-sensitive: "Encoding" returns false and leaves both fields
    /// unchanged.
    /// </summary>
    public bool setField(String fieldName, Object value) {
      if("encoding".Equals(fieldName)) {
        encoding = (String) value;
        return true;
      }
      if("Password".Equals(fieldName)) {
        Password = (String) value;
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
    /// Returns whichever string is stored, null if that field was never set.
    /// </summary>
    public Object getObjectField(String fieldName) {
      if("encoding".Equals(fieldName)) {
        return encoding;
      }
      if("Password".Equals(fieldName)) {
        return Password;
      }
      throw new ArgumentException();
    }
  }
}
