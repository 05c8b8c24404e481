/*
 * Groups six option fields: DisplaySize, ColorDepth and Audio messages, a text ICA_TemplateFile,
 * and two more nested messages. Every field except ICA_TemplateFile is a UM_STRUCT entry, so the
 * object passed to setField(string, Object) must already be the matching child message. Generic
 * XML code finds each descriptor by tag in FieldLookup and, when writing, reads the children back
 * through getObjectField, which returns the stored references. The bool, int and int-array
 * accessors fail for every name because no field has those types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace PNAgentProtocol
{
public sealed class TICA_Options: BaseXmlMessage,XmlMessage
{
    public TDisplaySize DisplaySize;
    public TColorDepth ColorDepth;
    public TAudio Audio;
    public string ICA_TemplateFile;
    public TTransparentKeyPassthrough TransparentKeyPassthrough;
    public TSpecialFolderRedirection SpecialFolderRedirection;
  
    
    /// <summary>
    /// Five of the six entries are UM_STRUCT, and only ICA_TemplateFile is plain text. Keep this
    /// array above fieldLookup, which static initialization builds from it.
    /// </summary>
    static readonly FieldDescriptor[] fields = new FieldDescriptor[]
{
    new FieldDescriptor("DisplaySize", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
    new FieldDescriptor("ColorDepth", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
    new FieldDescriptor("Audio", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
    new FieldDescriptor("ICA_TemplateFile", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
    new FieldDescriptor("TransparentKeyPassthrough", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
    new FieldDescriptor("SpecialFolderRedirection", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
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
    /// Each branch casts to its field's exact type. Passing, say, a TAudio under "ColorDepth"
    /// throws InvalidCastException rather than returning false, so false means only that the name
    /// is unknown.
    /// </summary>
    public bool setField(String fieldName, Object value)
    {
        if ("DisplaySize".Equals(fieldName)) {
            DisplaySize = (TDisplaySize)value;
            return true;
        } else if ("ColorDepth".Equals(fieldName)) {
            ColorDepth = (TColorDepth)value;
            return true;
        } else if ("Audio".Equals(fieldName)) {
            Audio = (TAudio)value;
            return true;
        } else if ("ICA_TemplateFile".Equals(fieldName)) {
            ICA_TemplateFile = (string)value;
            return true;
        } else if ("TransparentKeyPassthrough".Equals(fieldName)) {
            TransparentKeyPassthrough = (TTransparentKeyPassthrough)value;
            return true;
        } else if ("SpecialFolderRedirection".Equals(fieldName)) {
            SpecialFolderRedirection = (TSpecialFolderRedirection)value;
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
    /// An option that was never set comes back as null, and a name not listed here throws
    /// ArgumentException.
    /// </summary>
    public Object getObjectField(string fieldName)
    {
        if ("DisplaySize".Equals(fieldName)) {
            return (object)DisplaySize;
        } else if ("ColorDepth".Equals(fieldName)) {
            return (object)ColorDepth;
        } else if ("Audio".Equals(fieldName)) {
            return (object)Audio;
        } else if ("ICA_TemplateFile".Equals(fieldName)) {
            return (object)ICA_TemplateFile;
        } else if ("TransparentKeyPassthrough".Equals(fieldName)) {
            return (object)TransparentKeyPassthrough;
        } else if ("SpecialFolderRedirection".Equals(fieldName)) {
            return (object)SpecialFolderRedirection;
        } 
        throw new ArgumentException();
    }
}
}
