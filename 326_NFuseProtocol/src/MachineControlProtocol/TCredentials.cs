/*
 * Holds one set of credentials: four text fields (LinkAuthenticated, AnonymousUser, UserName,
 * TenantId), a nested TPassword and TDomain, and any number of TID entries. The descriptor table
 * marks the text fields as text values and the nested ones as structures named by the current
 * element, with ID flagged as a repeating structure. Every field is set and read by name through
 * the Object overloads; the Boolean and int accessors accept no name.
 */
using System;
using System.Collections.Generic;
using com.obrotro.xml.rt;
using System.Linq;
namespace MachineControlProtocol {
  public sealed class TCredentials : BaseXmlMessage, XmlMessage{

    private static FieldDescriptor[] fields = {
            new FieldDescriptor("LinkAuthenticated", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE) ,
            new FieldDescriptor("ID", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME) ,
            new FieldDescriptor("AnonymousUser", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE) ,
            new FieldDescriptor("UserName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE) ,
            new FieldDescriptor("Password", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME) ,
            new FieldDescriptor("Domain", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME) ,
            new FieldDescriptor("TenantId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
        };

    private static Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

    public string LinkAuthenticated;

    /// <summary>
    /// Starts null until the first ID is set, so readers must allow for a null array.
    /// </summary>
    public TID[] ID;

    public string AnonymousUser;

    public string UserName;

    public TPassword Password;

    public TDomain Domain;

    public string TenantId;

    public FieldDescriptor[] Fields { get { return fields; } }

    public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

    public bool setField(String fieldName, Boolean value) {

      return false;
    }

    public bool setField(String fieldName, int value) {
      return false;
    }

    public bool setField(String fieldName, Object value) {
      if("LinkAuthenticated".Equals(fieldName)) {
        LinkAuthenticated = (String) value;
        return true;
      }
      if("ID".Equals(fieldName)) {
        // Unlike the single-valued fields, an ID is not assigned; it goes to ExtendArray with the
        // array passed by ref, so the helper can replace the array each time another ID element is
        // handled.
        ExtendArray(ref ID, (TID) value);
        return true;
      }
      if("AnonymousUser".Equals(fieldName)) {
        AnonymousUser = (String) value;
        return true;
      }
      if("UserName".Equals(fieldName)) {
        UserName = (String) value;
        return true;
      }
      if("Password".Equals(fieldName)) {
        // A second Password or Domain simply overwrites the first; a value of the wrong type
        // throws InvalidCastException here rather than returning false.
        Password = (TPassword) value;
        return true;
      }
      if("Domain".Equals(fieldName)) {
        Domain = (TDomain) value;
        return true;
      }
      if("TenantId".Equals(fieldName)) {
        TenantId = (String) value;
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
      if("LinkAuthenticated".Equals(fieldName)) {
        return LinkAuthenticated;
      }
      // Returns the stored array itself, null when no ID has been set.
      if("ID".Equals(fieldName)) {
        return ID;
      }
      if("AnonymousUser".Equals(fieldName)) {
        return AnonymousUser;
      }
      if("UserName".Equals(fieldName)) {
        return UserName;
      }
      if("Password".Equals(fieldName)) {
        return Password;
      }
      if("Domain".Equals(fieldName)) {
        return Domain;
      }
      if("TenantId".Equals(fieldName)) {
        return TenantId;
      }
      throw new ArgumentException();
    }
  }
}
