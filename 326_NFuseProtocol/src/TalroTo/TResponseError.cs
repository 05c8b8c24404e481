/*
 * Represents an error-only response with a single ErrorId text field. It follows the same pattern
 * as the other message types: a static field table indexed by tag, and name-based accessors that
 * XmlBuilder calls.
 */
using com.obrotro.xml.rt;
using System;
using System.Collections.Generic;
using System.Linq;
namespace TalroTo
{
  public sealed class TResponseError : BaseXmlMessage, XmlMessage
  {
    /// <summary>
    /// Because this is the type's only field, the element XmlBuilder writes holds at most one
    /// child, and it is empty when ErrorId is null.
    /// </summary>
    private static readonly FieldDescriptor[] fields = new FieldDescriptor[1]{ new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE) };
    public string ErrorId;
    private static readonly Dictionary<string, FieldDescriptor> fieldLookup;

    public FieldDescriptor[] Fields
    {
      get
      {
        return TResponseError.fields;
      }
    }

    public Dictionary<string, FieldDescriptor> FieldLookup
    {
      get
      {
        return TResponseError.fieldLookup;
      }
    }

    static TResponseError()
    {
      System.Func<FieldDescriptor, string> func = (System.Func<FieldDescriptor, string>) (( field) => field.XmlTag);
      TResponseError.fieldLookup = ((IEnumerable<FieldDescriptor>) TResponseError.fields).ToDictionary<FieldDescriptor, string>(func);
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
    /// Null clears ErrorId. A non-string value throws InvalidCastException from the cast.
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
      // Any other name throws ArgumentException, which XmlBuilder catches and traces before moving
      // on to the next field.
      throw new ArgumentException();
    }
  }
}
