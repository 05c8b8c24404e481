/*
 * Holds a ticket-refresh reply with an ErrorId string and an integer TicketLifetime. The two
 * fields are split across accessor kinds: the string goes through the object setter and getter,
 * and the integer goes through the int setter and getIntField. A static table indexed by tag tells
 * XmlBuilder which accessor to call.
 */
using com.obrotro.xml.rt;
using System;
using System.Collections.Generic;
using System.Linq;
namespace TalroTo
{
  public sealed class TResponseTicketRefresh : BaseXmlMessage, XmlMessage
  {
    /// <summary>
    /// ErrorId comes first, so it is written before TicketLifetime.
    /// </summary>
    private static readonly FieldDescriptor[] fields = new FieldDescriptor[2]{ new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), new FieldDescriptor("TicketLifetime", FieldType.UM_INT, XmlType.UM_TEXT_VALUE) };
    public string ErrorId;
    /// <summary>
    /// Defaults to 0 and is still written when never set, since ints have no absent state.
    /// </summary>
    public int TicketLifetime;
    private static readonly Dictionary<string, FieldDescriptor> fieldLookup;

    public FieldDescriptor[] Fields
    {
      get
      {
        return TResponseTicketRefresh.fields;
      }
    }

    public Dictionary<string, FieldDescriptor> FieldLookup
    {
      get
      {
        return TResponseTicketRefresh.fieldLookup;
      }
    }

    static TResponseTicketRefresh()
    {
      System.Func<FieldDescriptor, string> func = (System.Func<FieldDescriptor, string>) (( field) => field.XmlTag);
      TResponseTicketRefresh.fieldLookup = ((IEnumerable<FieldDescriptor>) TResponseTicketRefresh.fields).ToDictionary<FieldDescriptor, string>(func);
    }

    public bool setField(string fieldName, bool value)
    {
      return false;
    }

    /// <summary>
    /// Returns false for every name except TicketLifetime, which lets a caller try the other
    /// overloads in turn.
    /// </summary>
    public bool setField(string fieldName, int value)
    {
      if (!"TicketLifetime".Equals(fieldName))
        return false;
      this.TicketLifetime = value;
      return true;
    }

    /// <summary>
    /// Passing TicketLifetime here returns false because that name is served only by the int
    /// overload.
    /// </summary>
    public bool setField(string fieldName, object value)
    {
      if (!"ErrorId".Equals(fieldName))
        return false;
      this.ErrorId = (string) value;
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

    /// <summary>
    /// Only ErrorId is readable as an object, and asking for TicketLifetime here throws
    /// ArgumentException.
    /// </summary>
    public object getObjectField(string fieldName)
    {
      if ("ErrorId".Equals(fieldName))
        return (object) this.ErrorId;
      throw new ArgumentException();
    }
  }
}
