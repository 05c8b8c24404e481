/*
 * Pairs a nested TValue message with a list of Options strings, both exposed by name to generic
 * XML code. Value is a UM_STRUCT entry and is set as a whole object. For Options, each setField
 * call passes one string to ExtendArray. getObjectField returns either reference as stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace PNAgentProtocol
{
public sealed class TDisplaySize: BaseXmlMessage,XmlMessage
{
    public TValue Value;
    public string[] Options;
  
    
    static readonly FieldDescriptor[] fields = new FieldDescriptor[]
{
    new FieldDescriptor("Value", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
    new FieldDescriptor("Options", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
};
    /// <summary>
    /// Returns the shared static array, the same one for every instance.
    /// </summary>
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
    /// Value must be a TValue or null, or the cast throws InvalidCastException. An unknown name
    /// returns false.
    /// </summary>
    public bool setField(String fieldName, Object value)
    {
        if ("Value".Equals(fieldName)) {
            Value = (TValue)value;
            return true;
        } else if ("Options".Equals(fieldName)) {
            BaseXmlMessage.ExtendArray(ref Options, (string)value);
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
        if ("Value".Equals(fieldName)) {
            return (object)Value;
        } else if ("Options".Equals(fieldName)) {
            return (object)Options;
        } 
        throw new ArgumentException();
    }
}
}
