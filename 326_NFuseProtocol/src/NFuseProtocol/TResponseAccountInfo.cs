/*
 * Holds one account-info response as public fields for code that works through the XmlMessage
 * interface. setField stores a value under a field name, getObjectField reads it back, and the
 * static descriptor table lists each field with its value kind and XML mapping. No field here is a
 * bool or an int, so those setField overloads always return false and those getters always throw.
 * The two array fields grow by one element per setField call.
 */
namespace NFuseProtocol
{
  using System;
  using System.Collections.Generic;
  using com.obrotro.xml.rt;

  public sealed class TResponseAccountInfo : BaseXmlMessage, XmlMessage
  {
    public string ErrorId;
    public TMPSError MPSError;
    public string BrowserError;
    public string[] RemedyHint;
    public TAccountInfo[] AccountInfo;
    public string LeasingStatus;

    public TResponseAccountInfo()
    {
    }

    public FieldDescriptor[] Fields => TResponseAccountInfo.fields;

    public Dictionary<string, FieldDescriptor> FieldLookup => TResponseAccountInfo.fieldLookup;

    public bool setField(string fieldName, bool value) => false;

    public bool setField(string fieldName, int value) => false;

    /// <summary>
    /// Names are matched by ordinal, case-sensitive comparison. An unknown or null name returns
    /// false rather than throwing. A value of the wrong runtime type throws InvalidCastException
    /// from the cast, while null is stored as null.
    /// </summary>
    public bool setField(string fieldName, object value)
    {
      if ("ErrorId".Equals(fieldName))
      {
        this.ErrorId = (string) value;
        return true;
      }
      if ("MPSError".Equals(fieldName))
      {
        this.MPSError = (TMPSError) value;
        return true;
      }
      if ("BrowserError".Equals(fieldName))
      {
        this.BrowserError = (string) value;
        return true;
      }
      if ("RemedyHint".Equals(fieldName))
      {
        // Each call carries a single string, not an array. The field is passed by ref so the
        // helper can put a new array in its place.
        BaseXmlMessage.ExtendArray<string>(ref this.RemedyHint, (string) value);
        return true;
      }
      if ("AccountInfo".Equals(fieldName))
      {
        BaseXmlMessage.ExtendArray<TAccountInfo>(ref this.AccountInfo, (TAccountInfo) value);
        return true;
      }
      if (!"LeasingStatus".Equals(fieldName))
        return false;
      this.LeasingStatus = (string) value;
      return true;
    }

    public bool getBooleanField(string fieldName) => throw new ArgumentException();

    public int getIntField(string fieldName) => throw new ArgumentException();

    public int[] getIntArrayField(string fieldName) => throw new ArgumentException();

    /// <summary>
    /// Unlike setField, an unrecognised name throws ArgumentException instead of returning false.
    /// Arrays come back as the message's own array object, so changing their elements changes the
    /// message. A field that was never set returns null.
    /// </summary>
    public object getObjectField(string fieldName)
    {
      if ("ErrorId".Equals(fieldName))
        return (object) this.ErrorId;
      if ("MPSError".Equals(fieldName))
        return (object) this.MPSError;
      if ("BrowserError".Equals(fieldName))
        return (object) this.BrowserError;
      if ("RemedyHint".Equals(fieldName))
        return (object) this.RemedyHint;
      if ("AccountInfo".Equals(fieldName))
        return (object) this.AccountInfo;
      if ("LeasingStatus".Equals(fieldName))
        return (object) this.LeasingStatus;
      throw new ArgumentException();
    }

    /// <summary>
    /// The order here is the order Fields reports. Struct kinds pair with UM_CURRENT_ELEMENT_NAME
    /// and string kinds with UM_TEXT_VALUE. Adding a field means adding it here and in both
    /// setField and getObjectField.
    /// </summary>
    private static readonly FieldDescriptor[] fields = new FieldDescriptor[6]
    {
      new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
      new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
      new FieldDescriptor("BrowserError", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
      new FieldDescriptor("RemedyHint", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
      new FieldDescriptor("AccountInfo", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
      new FieldDescriptor("LeasingStatus", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
    };
    /// <summary>
    /// This must stay below fields, because static initializers run in textual order; moving it up
    /// would hand ToDictionary a null array. Two descriptors with the same XmlTag would make
    /// ToDictionary throw during type initialization.
    /// </summary>
    private static readonly Dictionary<string, FieldDescriptor> fieldLookup = System.Linq.Enumerable.ToDictionary<FieldDescriptor, string>((IEnumerable<FieldDescriptor>) TResponseAccountInfo.fields, (Func<FieldDescriptor, string>) (field => field.XmlTag));
  }
}
