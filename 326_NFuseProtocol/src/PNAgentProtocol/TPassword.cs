/*
 * Holds a password string together with its encoding attribute, and is the nested message that
 * TCredentials keeps in its Password field. Generic XML code fills the two strings through
 * setField(string, Object) after finding their descriptors in FieldLookup, and reads them with
 * getObjectField.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace PNAgentProtocol
{
public sealed class TPassword: BaseXmlMessage,XmlMessage
{
    public string encoding;
    public string Password;
  
    
    /// <summary>
    /// encoding is an attribute and Password is the element's own value. The array must stay above
    /// fieldLookup for static initialization.
    /// </summary>
    static readonly FieldDescriptor[] fields = new FieldDescriptor[]
{
    new FieldDescriptor("encoding", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
    new FieldDescriptor("Password", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE),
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
    /// Values are stored exactly as given, with no decoding based on encoding. An unknown name
    /// returns false.
    /// </summary>
    public bool setField(String fieldName, Object value)
    {
        if ("encoding".Equals(fieldName)) {
            encoding = (string)value;
            return true;
        } else if ("Password".Equals(fieldName)) {
            Password = (string)value;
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
    /// Returns the stored string as is, and an unknown name throws ArgumentException.
    /// </summary>
    public Object getObjectField(string fieldName)
    {
        if ("encoding".Equals(fieldName)) {
            return (object)encoding;
        } else if ("Password".Equals(fieldName)) {
            return (object)Password;
        } 
        throw new ArgumentException();
    }
}
}
