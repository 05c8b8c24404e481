/*
 * Models a named entry. Its name is written as an attribute, and its Value is written as the
 * element's own text. Being UM_ARRAY_STRUCT items inside TTicketData, several of these appear side
 * by side, and the builder names each one Value after stripping the leading T.
 */
using com.obrotro.xml.rt;
using System;
using System.Collections.Generic;
using System.Linq;
namespace TalroTo
{
  public sealed class TValue : BaseXmlMessage, XmlMessage
  {
    /// <summary>
    /// With name "a" and Value "1", XmlBuilder writes &lt;Value name="a"&gt;1&lt;/Value&gt; on a
    /// single line. When Value is null it writes &lt;Value name="a"&gt;&lt;/Value&gt;.
    /// </summary>
    private static readonly FieldDescriptor[] fields = new FieldDescriptor[2]{ new FieldDescriptor("name", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE), new FieldDescriptor("Value", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE) };
    public string name;
    public string Value;
    private static readonly Dictionary<string, FieldDescriptor> fieldLookup;

    public FieldDescriptor[] Fields
    {
      get
      {
        return TValue.fields;
      }
    }

    public Dictionary<string, FieldDescriptor> FieldLookup
    {
      get
      {
        return TValue.fieldLookup;
      }
    }

    static TValue()
    {
      System.Func<FieldDescriptor, string> func = (System.Func<FieldDescriptor, string>) (( field) => field.XmlTag);
      TValue.fieldLookup = ((IEnumerable<FieldDescriptor>) TValue.fields).ToDictionary<FieldDescriptor, string>(func);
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
    /// Both fields take the object overload. Any other name returns false and changes nothing.
    /// </summary>
    public bool setField(string fieldName, object value)
    {
      if ("name".Equals(fieldName))
      {
        this.name = (string) value;
        return true;
      }
      if (!"Value".Equals(fieldName))
        return false;
      this.Value = (string) value;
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
      if ("name".Equals(fieldName))
        return (object) this.name;
      if ("Value".Equals(fieldName))
        return (object) this.Value;
      // Unknown names throw, and XmlBuilder catches the exception so the rest of the element is
      // still written.
      throw new ArgumentException();
    }
  }
}
