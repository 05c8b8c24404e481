/*
 * Holds a response with three text fields and a nested ticket-data structure, and exposes them by
 * XML tag so generic code can read and write them without reflection. The static descriptor table
 * gives each field's tag, value kind and XML placement, and the static constructor indexes that
 * table by tag. setField and getObjectField map a tag string to a field by comparing strings. The
 * bool and int variants reject every name because no field here is of those kinds.
 */
using com.obrotro.xml.rt;
using System;
using System.Collections.Generic;
using System.Linq;
namespace TalroTo
{
  public sealed class TResponseData : BaseXmlMessage, XmlMessage
  {
    /// <summary>
    /// XmlBuilder writes child elements in this array's order. TicketData is marked UM_STRUCT, so
    /// the builder recurses into it and writes it as its own nested element.
    /// </summary>
    private static readonly FieldDescriptor[] fields = new FieldDescriptor[4]{ new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), new FieldDescriptor("Data", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), new FieldDescriptor("XData", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), new FieldDescriptor("TicketData", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME) };
    public string ErrorId;
    public string Data;
    public string XData;
    public TTicketData TicketData;
    private static readonly Dictionary<string, FieldDescriptor> fieldLookup;

    public FieldDescriptor[] Fields
    {
      get
      {
        return TResponseData.fields;
      }
    }

    public Dictionary<string, FieldDescriptor> FieldLookup
    {
      get
      {
        return TResponseData.fieldLookup;
      }
    }

    static TResponseData()
    {
      System.Func<FieldDescriptor, string> func = (System.Func<FieldDescriptor, string>) (( field) => field.XmlTag);
      // ToDictionary throws on a duplicate key, which would fail type initialization, so each tag
      // in the table must be unique.
      TResponseData.fieldLookup = ((IEnumerable<FieldDescriptor>) TResponseData.fields).ToDictionary<FieldDescriptor, string>(func);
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
    /// Returns false for an unknown name so the caller can tell the tag was not taken. A value of
    /// the wrong type makes the cast throw InvalidCastException, while null is accepted and clears
    /// the field.
    /// </summary>
    public bool setField(string fieldName, object value)
    {
      if ("ErrorId".Equals(fieldName))
      {
        this.ErrorId = (string) value;
        return true;
      }
      if ("Data".Equals(fieldName))
      {
        this.Data = (string) value;
        return true;
      }
      if ("XData".Equals(fieldName))
      {
        this.XData = (string) value;
        return true;
      }
      if (!"TicketData".Equals(fieldName))
        return false;
      this.TicketData = (TTicketData) value;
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
      if ("Data".Equals(fieldName))
        return (object) this.Data;
      if ("XData".Equals(fieldName))
        return (object) this.XData;
      if ("TicketData".Equals(fieldName))
        return (object) this.TicketData;
      // Unknown names throw instead of returning null, because null here means the field exists
      // but is unset, and XmlBuilder skips null fields.
      throw new ArgumentException();
    }
  }
}
