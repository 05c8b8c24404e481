/*
 * Carries an element with two attributes, name and target, plus the element's own text in
 * ClientCookie. A reader looks up a descriptor in FieldLookup by XML tag and stores each piece
 * through setField(string, Object). A writer reads it back through getObjectField. All three
 * fields are strings, so the bool and int overloads accept no name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace PNAgentProtocol
{
public sealed class TClientCookie: BaseXmlMessage,XmlMessage
{
    public string name;
    public string target;
    public string ClientCookie;
  
    
    static readonly FieldDescriptor[] fields = new FieldDescriptor[]
{
    new FieldDescriptor("name", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
    new FieldDescriptor("target", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
    new FieldDescriptor("ClientCookie", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE),
};
    public FieldDescriptor[] Fields { get { return fields; } }

    /// <summary>
    /// ToDictionary throws on a duplicate XmlTag, and here that would happen during static
    /// initialization, leaving the type unusable.
    /// </summary>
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
    /// Names match case-sensitively, and a null name matches nothing and returns false. A value
    /// that is not a string throws InvalidCastException.
    /// </summary>
    public bool setField(String fieldName, Object value)
    {
        if ("name".Equals(fieldName)) {
            name = (string)value;
            return true;
        } else if ("target".Equals(fieldName)) {
            target = (string)value;
            return true;
        } else if ("ClientCookie".Equals(fieldName)) {
            ClientCookie = (string)value;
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
    /// <summary>
    /// Mirrors setField but throws ArgumentException on an unknown name instead of returning false.
    /// </summary>
    public Object getObjectField(string fieldName)
    {
        if ("name".Equals(fieldName)) {
            return (object)name;
        } else if ("target".Equals(fieldName)) {
            return (object)target;
        } else if ("ClientCookie".Equals(fieldName)) {
            return (object)ClientCookie;
        } 
        throw new ArgumentException();
    }
}
}
