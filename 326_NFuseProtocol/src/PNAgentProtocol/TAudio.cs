/*
 * Maps an element with one text Value and a repeatable list of Options onto public fields that
 * generic XML code reads and writes by field name. The static descriptor table gives that code
 * each field's FieldType and XmlType. FieldLookup finds a descriptor by its XML tag, and setField
 * or getObjectField then moves the value in or out by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace PNAgentProtocol
{
public sealed class TAudio: BaseXmlMessage,XmlMessage
{
    public string Value;
    public string[] Options;
  
    
    /// <summary>
    /// Static initializers run in textual order, so this table must stay above fieldLookup, which
    /// is built from it.
    /// </summary>
    static readonly FieldDescriptor[] fields = new FieldDescriptor[]
{
    new FieldDescriptor("Value", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
    new FieldDescriptor("Options", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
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
    /// An unknown name returns false rather than throwing. Options is not assigned directly: each
    /// call passes one string to ExtendArray together with the field by ref.
    /// </summary>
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
