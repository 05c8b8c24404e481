/*
 * Collects ticket elements. Its only field is an array of TTicket: each setField call passes a
 * single TTicket on to ExtendArray, and getObjectField hands back the whole array.
 */
using System;
using System.Collections.Generic;
using com.obrotro.xml.rt;
using System.Linq;
namespace NFuseProtocol {
  public sealed class TTickets : BaseXmlMessage, XmlMessage{

    private static FieldDescriptor[] fields = {
            new FieldDescriptor("Ticket", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
        };

    private static Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

    /// <summary>
    /// Starts null; readers should allow for that when no ticket was set.
    /// </summary>
    public TTicket[] Ticket;

    public FieldDescriptor[] Fields { get { return fields; } }

    public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

    public bool setField(String fieldName, Boolean value) {

      return false;
    }

    public bool setField(String fieldName, int value) {
      return false;
    }

    public bool setField(String fieldName, Object value) {
      if("Ticket".Equals(fieldName)) {
        // The array goes by ref so ExtendArray can swap in a replacement; a value that is not a
        // TTicket throws InvalidCastException before the call.
        ExtendArray(ref Ticket, (TTicket) value);
        return true;
      }
      return false;
    }

    public bool getBooleanField(String fieldName) {
      throw new ArgumentException();
    }

    public int getIntField(String fieldName) {
      throw new ArgumentException();
    }

    public int[] getIntArrayField(String fieldName) {
      throw new ArgumentException();
    }

    public Object getObjectField(String fieldName) {
      if("Ticket".Equals(fieldName)) {
        return Ticket;
      }
      throw new ArgumentException();
    }
  }
}
