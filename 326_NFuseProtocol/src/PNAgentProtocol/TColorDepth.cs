/*
 * Binds a message with one text Value and a list of Options strings to public fields that generic
 * XML code reads and writes by name. That code finds a descriptor through FieldLookup, then calls
 * setField(string, Object) for each value it reads, or getObjectField when writing. The bool, int
 * and int-array accessors reject every name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace PNAgentProtocol
{
public sealed class TColorDepth: BaseXmlMessage,XmlMessage
{
    public string Value;
    public string[] Options;
  
    
    static readonly FieldDescriptor[] fields = new FieldDescriptor[]
{
    new FieldDescriptor("Value", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
    new FieldDescriptor("Options", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
};
    public FieldDescriptor[] Fields { get { return fields; } }

    /// <summary>
    /// Built after fields because static initializers run in order, and keyed by each descriptor's
    /// XmlTag.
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
    public bool setField(String fieldName, Object value)
    {
        if ("Value".Equals(fieldName)) {
            Value = (string)value;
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
    /// <summary>
    /// Options stays null unless setField has handed a value to ExtendArray. An unknown name throws
    /// ArgumentException.
    /// </summary>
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
