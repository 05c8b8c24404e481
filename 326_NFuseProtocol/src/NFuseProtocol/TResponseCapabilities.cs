/*
 * Holds a capabilities response as public fields for callers using the XmlMessage interface.
 * Values are set by name through the object overload of setField, with CapabilityId and RemedyHint
 * extended one element per call; the bool and int overloads always return false. getObjectField
 * reads the six names back, and the static descriptor table, keyed by XML tag in fieldLookup,
 * records each field's kind and XML mapping.
 */
namespace NFuseProtocol
{
  using System;
  using System.Collections.Generic;
  using com.obrotro.xml.rt;

  public sealed class TResponseCapabilities : BaseXmlMessage, XmlMessage
  {
    /// <summary>
    /// This stays null until the first capability is set, then grows one TCapabilityId per setField
    /// call.
    /// </summary>
    public TCapabilityId[] CapabilityId;
    public string ErrorId;
    public string BrowserError;
    public TMPSError MPSError;
    public string[] RemedyHint;
    public string LeasingStatus;

    public TResponseCapabilities()
    {
    }

    public FieldDescriptor[] Fields => TResponseCapabilities.fields;

    public Dictionary<string, FieldDescriptor> FieldLookup => TResponseCapabilities.fieldLookup;

    public bool setField(string fieldName, bool value) => false;

    public bool setField(string fieldName, int value) => false;

    /// <summary>
    /// Matching is ordinal and case-sensitive. An unknown or null name returns false, while a value
    /// of the wrong type throws InvalidCastException from the cast.
    /// </summary>
    public bool setField(string fieldName, object value)
    {
      if ("CapabilityId".Equals(fieldName))
      {
        BaseXmlMessage.ExtendArray<TCapabilityId>(ref this.CapabilityId, (TCapabilityId) value);
        return true;
      }
      if ("ErrorId".Equals(fieldName))
      {
        this.ErrorId = (string) value;
        return true;
      }
      if ("BrowserError".Equals(fieldName))
      {
        this.BrowserError = (string) value;
        return true;
      }
      if ("MPSError".Equals(fieldName))
      {
        this.MPSError = (TMPSError) value;
        return true;
      }
      if ("RemedyHint".Equals(fieldName))
      {
        BaseXmlMessage.ExtendArray<string>(ref this.RemedyHint, (string) value);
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
    /// An unknown name throws ArgumentException. CapabilityId and RemedyHint return the message's
    /// own arrays, so edits to their elements change the message.
    /// </summary>
    public object getObjectField(string fieldName)
    {
      if ("CapabilityId".Equals(fieldName))
        return (object) this.CapabilityId;
      if ("ErrorId".Equals(fieldName))
        return (object) this.ErrorId;
      if ("BrowserError".Equals(fieldName))
        return (object) this.BrowserError;
      if ("MPSError".Equals(fieldName))
        return (object) this.MPSError;
      if ("RemedyHint".Equals(fieldName))
        return (object) this.RemedyHint;
      if ("LeasingStatus".Equals(fieldName))
        return (object) this.LeasingStatus;
      throw new ArgumentException();
    }

    /// <summary>
    /// The descriptors follow the field declarations, with CapabilityId first. Struct kinds use
    /// UM_CURRENT_ELEMENT_NAME and string kinds use UM_TEXT_VALUE.
    /// </summary>
    private static readonly FieldDescriptor[] fields = new FieldDescriptor[6]
    {
      new FieldDescriptor("CapabilityId", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
      new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
      new FieldDescriptor("BrowserError", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
      new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
      new FieldDescriptor("RemedyHint", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
      new FieldDescriptor("LeasingStatus", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
    };
    /// <summary>
    /// This must remain after fields, since static initializers run in textual order. Duplicate
    /// XmlTag values would make ToDictionary throw when the type initializes.
    /// </summary>
    private static readonly Dictionary<string, FieldDescriptor> fieldLookup = System.Linq.Enumerable.ToDictionary<FieldDescriptor, string>((IEnumerable<FieldDescriptor>) TResponseCapabilities.fields, (Func<FieldDescriptor, string>) (field => field.XmlTag));
  }
}
