/*
 * Models an element whose type attribute and own text are read into type and Domain. It is the
 * nested message that TCredentials keeps in its Domain field. Generic XML code fills it through
 * setField(string, Object) and reads it back through getObjectField, using the descriptors below.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace PNAgentProtocol
{
public sealed class TDomain: BaseXmlMessage,XmlMessage
{
    public string type;
    public string Domain;
  
    
    /// <summary>
    /// type comes from an attribute and Domain from the element's own value, as the two XmlType
    /// entries state.
    /// </summary>
    static readonly FieldDescriptor[] fields = new FieldDescriptor[]
{
    new FieldDescriptor("type", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
    new FieldDescriptor("Domain", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE),
};
    public FieldDescriptor[] Fields { get { return fields; } }

    static readonly Dictionary<string,FieldDescriptor> fieldLookup = fields.ToDictionary((FieldDescriptor field) => { return field.XmlTag; });
    public Dictionary<string,FieldDescriptor> FieldLookup { get { return fieldLookup; } }

    public bool setField(String fieldName, bool value)
    {
        return false;
    }
    public bool setField(String fieldName, int value)
    {
        return false;
    }
    /// <summary>
    /// Name matching is case-sensitive, so "type" and "Domain" must be given exactly; any other
    /// name returns false.
    /// </summary>
    public bool setField(String fieldName, Object value)
    {
        if ("type".Equals(fieldName)) {
            type = (string)value;
            return true;
        } else if ("Domain".Equals(fieldName)) {
            Domain = (string)value;
            return true;
        } 
        return false;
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
    public Object getObjectField(string fieldName)
    {
        if ("type".Equals(fieldName)) {
            return (object)type;
        } else if ("Domain".Equals(fieldName)) {
            return (object)Domain;
        } 
        throw new ArgumentException();
    }
}
}
