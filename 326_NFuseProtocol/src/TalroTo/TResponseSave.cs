/*
 * Carries a save reply made of an ErrorId and an Accepted value, both held as strings so the XML
 * text is stored as it is. The static descriptor table drives serialization order and tag lookup.
 * The object-typed setter and getter are the only accessors that recognize either field.
 */
using com.obrotro.xml.rt;
using System;
using System.Collections.Generic;
using System.Linq;
namespace TalroTo
{
  public sealed class TResponseSave : BaseXmlMessage, XmlMessage
  {
    /// <summary>
    /// Accepted is UM_STRING, so it travels through setField(string, object). Calling
    /// setField(string, bool) returns false even for the name "Accepted".
    /// </summary>
    private static readonly FieldDescriptor[] fields = new FieldDescriptor[2]{ new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), new FieldDescriptor("Accepted", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE) };
    public string ErrorId;
    public string Accepted;
    private static readonly Dictionary<string, FieldDescriptor> fieldLookup;

    public FieldDescriptor[] Fields
    {
      get
      {
        return TResponseSave.fields;
      }
    }

    public Dictionary<string, FieldDescriptor> FieldLookup
    {
      get
      {
        return TResponseSave.fieldLookup;
      }
    }

    static TResponseSave()
    {
      System.Func<FieldDescriptor, string> func = (System.Func<FieldDescriptor, string>) (( field) => field.XmlTag);
      TResponseSave.fieldLookup = ((IEnumerable<FieldDescriptor>) TResponseSave.fields).ToDictionary<FieldDescriptor, string>(func);
    }

    public bool setField(string fieldName, bool value)
    {
      return false;
    }

    public bool setField(string fieldName, int value)
    {
      return false;
    }

    /// <summary>
    /// The names are checked in table order. Any name other than these two returns false without
    /// changing state.
    /// </summary>
    public bool setField(string fieldName, object value)
    {
      if ("ErrorId".Equals(fieldName))
      {
        this.ErrorId = (string) value;
        return true;
      }
      if (!"Accepted".Equals(fieldName))
        return false;
      this.Accepted = (string) value;
      return true;
    }

    public bool getBooleanField(string fieldName)
    {
      throw new ArgumentException();
    }

    public int getIntField(string fieldName)
    {
      throw new ArgumentException();
    }

    public int[] getIntArrayField(string fieldName)
    {
      throw new ArgumentException();
    }

    public object getObjectField(string fieldName)
    {
      if ("ErrorId".Equals(fieldName))
        return (object) this.ErrorId;
      if ("Accepted".Equals(fieldName))
        return (object) this.Accepted;
      // A null Accepted is returned as null, and XmlBuilder then omits the element entirely
      // instead of writing an empty one.
      throw new ArgumentException();
    }
  }
}
