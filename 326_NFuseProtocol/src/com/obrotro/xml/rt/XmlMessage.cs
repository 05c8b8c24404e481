/*
 * Declares the contract each message class meets: a descriptor table and tag lookup, typed setters
 * that report whether a name matched, and typed getters by field name.
 */
namespace com.obrotro.xml.rt
{
    using System;
    using System.Collections.Generic;

    public interface XmlMessage
    {
        FieldDescriptor[] Fields { get; }

        Dictionary<string, FieldDescriptor> FieldLookup { get; }

        bool setField(string fieldName, int value);

        bool setField(string fieldName, bool value);

        bool setField(string fieldName, Object value);

        int getIntField(string fieldName);

        int[] getIntArrayField(string fieldName);

        bool getBooleanField(string fieldName);

        Object getObjectField(string fieldName);
    }
}
