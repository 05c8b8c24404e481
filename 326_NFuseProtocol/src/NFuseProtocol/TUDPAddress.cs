/*
 * Describes one UDP address entry: a preference attribute string plus four optional nested parts,
 * ICA, CGP, DTLS and HTML, each a single structure of its own type. All five fields are set and
 * read by name through the Object overloads, with the nested parts cast to their types on the way
 * in. The Boolean and int overloads recognise no name.
 */
using System;
using System.Collections.Generic;
using com.obrotro.xml.rt;
using System.Linq;
namespace NFuseProtocol {
  public sealed class TUDPAddress : BaseXmlMessage, XmlMessage{

    private static FieldDescriptor[] fields = {
            new FieldDescriptor("preference", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE) ,
            new FieldDescriptor("ICA", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME) ,
            new FieldDescriptor("CGP", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME) ,
            new FieldDescriptor("DTLS", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME) ,
            new FieldDescriptor("HTML", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
        };

    private static Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

    /// <summary>
    /// Kept as a string; nothing in this class parses or compares it.
    /// </summary>
    public string preference;

    public TICA ICA;

    public TCGP CGP;

    public TDTLS DTLS;

    public THTML HTML;

    public FieldDescriptor[] Fields { get { return fields; } }

    public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

    public bool setField(String fieldName, Boolean value) {

      return false;
    }

    public bool setField(String fieldName, int value) {
      return false;
    }

    /// <summary>
    /// Each nested part is single-valued, so a repeat of the same name replaces the earlier object
    /// instead of adding to it.
    /// </summary>
    public bool setField(String fieldName, Object value) {
      if("preference".Equals(fieldName)) {
        preference = (String) value;
        return true;
      }
      if("ICA".Equals(fieldName)) {
        // Passing, say, a TCGP under the name "ICA" throws InvalidCastException here, so callers
        // must pair each name with its own type.
        ICA = (TICA) value;
        return true;
      }
      if("CGP".Equals(fieldName)) {
        CGP = (TCGP) value;
        return true;
      }
      if("DTLS".Equals(fieldName)) {
        DTLS = (TDTLS) value;
        return true;
      }
      if("HTML".Equals(fieldName)) {
        HTML = (THTML) value;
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

    /// <summary>
    /// Returns the stored object itself, or null for a part that was never set.
    /// </summary>
    public Object getObjectField(String fieldName) {
      if("preference".Equals(fieldName)) {
        return preference;
      }
      if("ICA".Equals(fieldName)) {
        return ICA;
      }
      if("CGP".Equals(fieldName)) {
        return CGP;
      }
      if("DTLS".Equals(fieldName)) {
        return DTLS;
      }
      if("HTML".Equals(fieldName)) {
        return HTML;
      }
      throw new ArgumentException();
    }
  }
}
