/*
 * Holds a width and a height as two text strings rather than numbers, so the int overloads reject
 * them and any parsing is left to callers. Both values arrive through setField(string, Object)
 * after generic XML code looks up their descriptors in FieldLookup, and leave through
 * getObjectField.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace PNAgentProtocol
{
public sealed class TDimension: BaseXmlMessage,XmlMessage
{
    public string Width;
    public string Height;
  
    
    static readonly FieldDescriptor[] fields = new FieldDescriptor[]
{
    new FieldDescriptor("Width", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
    new FieldDescriptor("Height", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
};
    public FieldDescriptor[] Fields { get { return fields; } }

    /// <summary>
    /// Keyed by XmlTag; a duplicate tag would make ToDictionary throw while the type initializes.
    /// </summary>
    static readonly Dictionary<string,FieldDescriptor> fieldLookup = fields.ToDictionary((FieldDescriptor field) => { return field.XmlTag; });
    public Dictionary<string,FieldDescriptor> FieldLookup { get { return fieldLookup; } }

    public bool setField(String fieldName, bool value)
    {
        return false;
    }
    /// <summary>
    /// Always false, even for Width or Height, because both are stored as strings.
    /// </summary>
    public bool setField(String fieldName, int value)
    {
        return false;
    }
    public bool setField(String fieldName, Object value)
    {
        if ("Width".Equals(fieldName)) {
            Width = (string)value;
            return true;
        } else if ("Height".Equals(fieldName)) {
            Height = (string)value;
            return true;
        } 
        return false;
    }

    public bool getBooleanField(string fieldName)
    {
        throw new ArgumentException();
    }
    /// <summary>
    /// Throws for every name, Width and Height included.
    /// </summary>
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
        if ("Width".Equals(fieldName)) {
            return (object)Width;
        } else if ("Height".Equals(fieldName)) {
            return (object)Height;
        } 
        throw new ArgumentException();
    }
}
}
