/*
 * Holds a ticket reply: an ErrorId, two nested structures, a version string and an integer
 * lifetime. The value kind in the descriptor decides which accessor serves each field.
 * TicketLifetime uses the int setter and getIntField, and the others use the object overloads.
 * XmlBuilder walks the table in order and recurses into AuthorityID and Ticket as child elements.
 */
using com.obrotro.xml.rt;
using System;
using System.Collections.Generic;
using System.Linq;
namespace TalroTo
{
  public sealed class TResponseTicket : BaseXmlMessage, XmlMessage
  {
    /// <summary>
    /// The order here fixes the child-element order in the output. TicketLifetime is the only
    /// UM_INT field, so it alone is read through getIntField.
    /// </summary>
    private static readonly FieldDescriptor[] fields = new FieldDescriptor[5]{ new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), new FieldDescriptor("AuthorityID", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME), new FieldDescriptor("Ticket", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME), new FieldDescriptor("TicketVersion", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), new FieldDescriptor("TicketLifetime", FieldType.UM_INT, XmlType.UM_TEXT_VALUE) };
    public string ErrorId;
    public TAuthorityID AuthorityID;
    public TTicket Ticket;
    public string TicketVersion;
    /// <summary>
    /// Stays 0 when never set. XmlBuilder has no null check for ints, so it writes 0 rather than
    /// omitting the element.
    /// </summary>
    public int TicketLifetime;
    private static readonly Dictionary<string, FieldDescriptor> fieldLookup;

    public FieldDescriptor[] Fields
    {
      get
      {
        return TResponseTicket.fields;
      }
    }

    public Dictionary<string, FieldDescriptor> FieldLookup
    {
      get
      {
        return TResponseTicket.fieldLookup;
      }
    }

    static TResponseTicket()
    {
      System.Func<FieldDescriptor, string> func = (System.Func<FieldDescriptor, string>) (( field) => field.XmlTag);
      TResponseTicket.fieldLookup = ((IEnumerable<FieldDescriptor>) TResponseTicket.fields).ToDictionary<FieldDescriptor, string>(func);
    }

    public bool setField(string fieldName, bool value)
    {
      return false;
    }

    /// <summary>
    /// Only TicketLifetime is accepted here. Every other name returns false, even names that exist
    /// as object fields.
    /// </summary>
    public bool setField(string fieldName, int value)
    {
      if (!"TicketLifetime".Equals(fieldName))
        return false;
      this.TicketLifetime = value;
      return true;
    }

    /// <summary>
    /// TicketLifetime is not handled here, and passing it returns false, so it must go through the
    /// int overload.
    /// </summary>
    public bool setField(string fieldName, object value)
    {
      if ("ErrorId".Equals(fieldName))
      {
        this.ErrorId = (string) value;
        return true;
      }
      if ("AuthorityID".Equals(fieldName))
      {
        this.AuthorityID = (TAuthorityID) value;
        return true;
      }
      if ("Ticket".Equals(fieldName))
      {
        this.Ticket = (TTicket) value;
        return true;
      }
      if (!"TicketVersion".Equals(fieldName))
        return false;
      this.TicketVersion = (string) value;
      return true;
    }

    public bool getBooleanField(string fieldName)
    {
      throw new ArgumentException();
    }

    public int getIntField(string fieldName)
    {
      if ("TicketLifetime".Equals(fieldName))
        return this.TicketLifetime;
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
      if ("AuthorityID".Equals(fieldName))
        return (object) this.AuthorityID;
      if ("Ticket".Equals(fieldName))
        return (object) this.Ticket;
      if ("TicketVersion".Equals(fieldName))
        return (object) this.TicketVersion;
      // TicketLifetime is not handled here and throws, so callers must use getIntField for it.
      throw new ArgumentException();
    }
  }
}
