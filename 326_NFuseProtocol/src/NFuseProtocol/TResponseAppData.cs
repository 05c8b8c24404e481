/*
 * Holds an app-data response as public fields that XmlMessage callers set and read by name. Only
 * the object overload of setField does any work. It assigns the scalar and struct fields directly
 * and appends to the two array fields one element per call, while the bool and int overloads
 * always return false. getObjectField reads the same seven names back, and the static descriptor
 * table, keyed by XML tag in fieldLookup, describes each field's kind.
 */
namespace NFuseProtocol
{
  using System;
  using System.Collections.Generic;
  using com.obrotro.xml.rt;

  public sealed class TResponseAppData : BaseXmlMessage, XmlMessage
  {
    public string ErrorId;
    public string BrowserError;
    public TMPSError MPSError;
    public string[] RemedyHint;
    /// <summary>
    /// This is filled with one TAppDataSet per setField call and stays null until the first one
    /// arrives.
    /// </summary>
    public TAppDataSet[] AppDataSet;
    /// <summary>
    /// The checksum is held as text exactly as set; nothing here computes or compares it.
    /// </summary>
    public string CRC;
    public string LeasingStatus;

    public TResponseAppData()
    {
    }

    public FieldDescriptor[] Fields => TResponseAppData.fields;

    public Dictionary<string, FieldDescriptor> FieldLookup => TResponseAppData.fieldLookup;

    public bool setField(string fieldName, bool value) => false;

    public bool setField(string fieldName, int value) => false;

    /// <summary>
    /// Names compare ordinally and case-sensitively. An unknown or null name returns false without
    /// throwing, but a value of the wrong runtime type throws InvalidCastException from the cast.
    /// </summary>
    public bool setField(string fieldName, object value)
    {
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
      if ("AppDataSet".Equals(fieldName))
      {
        BaseXmlMessage.ExtendArray<TAppDataSet>(ref this.AppDataSet, (TAppDataSet) value);
        return true;
      }
      if ("CRC".Equals(fieldName))
      {
        this.CRC = (string) value;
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
    /// An unknown name throws ArgumentException, unlike setField, which returns false. Array fields
    /// come back as the message's own arrays rather than copies.
    /// </summary>
    public object getObjectField(string fieldName)
    {
      if ("ErrorId".Equals(fieldName))
        return (object) this.ErrorId;
      if ("BrowserError".Equals(fieldName))
        return (object) this.BrowserError;
      if ("MPSError".Equals(fieldName))
        return (object) this.MPSError;
      if ("RemedyHint".Equals(fieldName))
        return (object) this.RemedyHint;
      if ("AppDataSet".Equals(fieldName))
        return (object) this.AppDataSet;
      if ("CRC".Equals(fieldName))
        return (object) this.CRC;
      if ("LeasingStatus".Equals(fieldName))
        return (object) this.LeasingStatus;
      throw new ArgumentException();
    }

    /// <summary>
    /// There are seven descriptors, one per field, in declaration order. AppDataSet and MPSError
    /// are the struct kinds and map with UM_CURRENT_ELEMENT_NAME; the rest are text values.
    /// </summary>
    private static readonly FieldDescriptor[] fields = new FieldDescriptor[7]
    {
      new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
      new FieldDescriptor("BrowserError", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
      new FieldDescriptor("MPSError", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
      new FieldDescriptor("RemedyHint", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
      new FieldDescriptor("AppDataSet", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
      new FieldDescriptor("CRC", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
      new FieldDescriptor("LeasingStatus", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
    };
    /// <summary>
    /// This depends on fields being initialized first, which the textual order guarantees. A
    /// repeated XmlTag would throw from ToDictionary during type initialization.
    /// </summary>
    private static readonly Dictionary<string, FieldDescriptor> fieldLookup = System.Linq.Enumerable.ToDictionary<FieldDescriptor, string>((IEnumerable<FieldDescriptor>) TResponseAppData.fields, (Func<FieldDescriptor, string>) (field => field.XmlTag));
  }
}
