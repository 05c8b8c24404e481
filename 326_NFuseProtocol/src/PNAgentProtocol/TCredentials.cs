/*
 * Gathers login data: AnonymousUser and UserName as text, and Password and Domain as nested
 * TPassword and TDomain messages. Generic XML code finds a descriptor by tag in FieldLookup and
 * passes each value to setField(string, Object). The two UM_STRUCT entries arrive as whole objects
 * whose own descriptors cover their attribute and text. getObjectField returns the stored
 * references unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace PNAgentProtocol
{
public sealed class TCredentials: BaseXmlMessage,XmlMessage
{
    public string AnonymousUser;
    public string UserName;
    public TPassword Password;
    public TDomain Domain;
  
    
    /// <summary>
    /// Must stay above fieldLookup, since static initializers run top to bottom and ToDictionary
    /// needs this array already built.
    /// </summary>
    static readonly FieldDescriptor[] fields = new FieldDescriptor[]
{
    new FieldDescriptor("AnonymousUser", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
    new FieldDescriptor("UserName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
    new FieldDescriptor("Password", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
    new FieldDescriptor("Domain", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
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
    /// Password and Domain need their exact nested types: any other object throws
    /// InvalidCastException, while null is accepted and clears the field. An unknown name returns
    /// false.
    /// </summary>
    public bool setField(String fieldName, Object value)
    {
        if ("AnonymousUser".Equals(fieldName)) {
            AnonymousUser = (string)value;
            return true;
        } else if ("UserName".Equals(fieldName)) {
            UserName = (string)value;
            return true;
        } else if ("Password".Equals(fieldName)) {
            Password = (TPassword)value;
            return true;
        } else if ("Domain".Equals(fieldName)) {
            Domain = (TDomain)value;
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
    /// A nested message that was never set comes back as null rather than throwing; only an unknown
    /// name throws.
    /// </summary>
    public Object getObjectField(string fieldName)
    {
        if ("AnonymousUser".Equals(fieldName)) {
            return (object)AnonymousUser;
        } else if ("UserName".Equals(fieldName)) {
            return (object)UserName;
        } else if ("Password".Equals(fieldName)) {
            return (object)Password;
        } else if ("Domain".Equals(fieldName)) {
            return (object)Domain;
        } 
        throw new ArgumentException();
    }
}
}
