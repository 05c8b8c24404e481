/*
 * Carries user identity details: an ErrorId text value, an optional MPSError structure and a
 * repeating list of TID entries. Single fields are assigned directly in setField, while each ID is
 * passed on to ExtendArray with the array by reference. getObjectField returns whatever is stored,
 * and the Boolean and int accessors reject every name.
 */
using System;
using System.Collections.Generic;
using com.obrotro.xml.rt;
using System.Linq;
namespace NFuseProtocol {
  public sealed class TUserIdentityInfo : BaseXmlMessage, XmlMessage{

    private static FieldDescriptor[] fields = {
            new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE) ,
            new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME) ,
            new FieldDescriptor("ID", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
        };

    private static Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

    public string ErrorId;

    public TMPSError MPSError;

    public TID[] ID;

    public FieldDescriptor[] Fields { get { return fields; } }

    public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

    public bool setField(String fieldName, Boolean value) {

      return false;
    }

    public bool setField(String fieldName, int value) {
      return false;
    }

    public bool setField(String fieldName, Object value) {
      // The names are checked in table order, but each name matches at most one branch, so the
      // order does not change the result.
      if("ErrorId".Equals(fieldName)) {
        ErrorId = (String) value;
        return true;
      }
      if("MPSError".Equals(fieldName)) {
        MPSError = (TMPSError) value;
        return true;
      }
      if("ID".Equals(fieldName)) {
        // A non-TID value throws InvalidCastException before ExtendArray is reached, leaving the
        // array untouched.
        ExtendArray(ref ID, (TID) value);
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
    /// Unknown names throw ArgumentException rather than returning null.
    /// </summary>
    public Object getObjectField(String fieldName) {
      if("ErrorId".Equals(fieldName)) {
        return ErrorId;
      }
      if("MPSError".Equals(fieldName)) {
        return MPSError;
      }
      if("ID".Equals(fieldName)) {
        return ID;
      }
      throw new ArgumentException();
    }
  }
}
