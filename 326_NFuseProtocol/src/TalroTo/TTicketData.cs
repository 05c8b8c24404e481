/*
 * Wraps a repeated list of TValue entries. Each setField call appends one entry instead of
 * replacing the list, so values build up in call order. XmlBuilder writes every non-null entry as
 * its own Value element inside this one.
 */
using com.obrotro.xml.rt;
using System;
using System.Collections.Generic;
using System.Linq;
namespace TalroTo
{
  public sealed class TTicketData : BaseXmlMessage, XmlMessage
  {
    /// <summary>
    /// UM_ARRAY_STRUCT makes XmlBuilder cast the getter's result to XmlMessage[] and marshal each
    /// element in turn.
    /// </summary>
    private static readonly FieldDescriptor[] fields = new FieldDescriptor[1]{ new FieldDescriptor("Value", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME) };
    public TValue[] Value;
    private static readonly Dictionary<string, FieldDescriptor> fieldLookup;

    public FieldDescriptor[] Fields
    {
      get
      {
        return TTicketData.fields;
      }
    }

    public Dictionary<string, FieldDescriptor> FieldLookup
    {
      get
      {
        return TTicketData.fieldLookup;
      }
    }

    static TTicketData()
    {
      System.Func<FieldDescriptor, string> func = (System.Func<FieldDescriptor, string>) (( field) => field.XmlTag);
      TTicketData.fieldLookup = ((IEnumerable<FieldDescriptor>) TTicketData.fields).ToDictionary<FieldDescriptor, string>(func);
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
    /// Appends one item rather than replacing the array. For example, setting "a", "b" and then "c"
    /// yields three entries in that order. A null value appends a null slot, which the builder
    /// skips. Each append copies the whole array, so n appends cost O(n²) copying.
    /// </summary>
    public bool setField(string fieldName, object value)
    {
      if (!"Value".Equals(fieldName))
        return false;
      BaseXmlMessage.ExtendArray<TValue>(ref this.Value, (TValue) value);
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
      // Returns the live array, not a copy, so changes made through it affect this message.
      if ("Value".Equals(fieldName))
        return (object) this.Value;
      throw new ArgumentException();
    }
  }
}
