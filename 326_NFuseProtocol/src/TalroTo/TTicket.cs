/*
 * Models a ticket element. Its ticketType is written as an attribute of the start tag, and its
 * Ticket text becomes the element's own content rather than a child element. XmlBuilder derives
 * the element name by stripping the leading T from the class name, giving Ticket.
 */
using com.obrotro.xml.rt;
using System;
using System.Collections.Generic;
using System.Linq;
namespace TalroTo
{
  public sealed class TTicket : BaseXmlMessage, XmlMessage
  {
    /// <summary>
    /// Because one field is UM_CURRENT_ELEMENT_VALUE, XmlBuilder writes the element inline:
    /// ticketType "x" with Ticket "a&amp;b" gives &lt;Ticket
    /// ticketType="x"&gt;a&amp;amp;b&lt;/Ticket&gt;. A null ticketType omits the attribute, and a
    /// null Ticket leaves the element empty.
    /// </summary>
    private static readonly FieldDescriptor[] fields = new FieldDescriptor[2]{ new FieldDescriptor("ticketType", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE), new FieldDescriptor("Ticket", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE) };
    public string ticketType;
    public string Ticket;
    private static readonly Dictionary<string, FieldDescriptor> fieldLookup;

    public FieldDescriptor[] Fields
    {
      get
      {
        return TTicket.fields;
      }
    }

    public Dictionary<string, FieldDescriptor> FieldLookup
    {
      get
      {
        return TTicket.fieldLookup;
      }
    }

    static TTicket()
    {
      System.Func<FieldDescriptor, string> func = (System.Func<FieldDescriptor, string>) (( field) => field.XmlTag);
      TTicket.fieldLookup = ((IEnumerable<FieldDescriptor>) TTicket.fields).ToDictionary<FieldDescriptor, string>(func);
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
    /// Both fields are strings and take the object overload. Any other name returns false.
    /// </summary>
    public bool setField(string fieldName, object value)
    {
      if ("ticketType".Equals(fieldName))
      {
        this.ticketType = (string) value;
        return true;
      }
      if (!"Ticket".Equals(fieldName))
        return false;
      this.Ticket = (string) value;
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
      // Both the attribute and the content are read through this method. XmlBuilder tells them
      // apart only by the XmlType in the descriptor.
      if ("ticketType".Equals(fieldName))
        return (object) this.ticketType;
      if ("Ticket".Equals(fieldName))
        return (object) this.Ticket;
      throw new ArgumentException();
    }
  }
}
