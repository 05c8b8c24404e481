/*
 * Represents a group reply carrying an array of TGroup structures and an ErrorId string. The XML
 * runtime sets members by tag through the object overload of setField, where each Group arrives as
 * one structure and is passed to the base helper by reference. The runtime reads the members back
 * through getObjectField.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using com.obrotro.xml.rt;
using com.obrotro.xml.rt.enumeration;

namespace AdminProtocol
{
    [Serializable]
    public sealed class TResponseGroup : BaseXmlMessage, XmlMessage
    {
        public TGroup[] Group;

        public String ErrorId;

        private static readonly FieldDescriptor[] fields = new[]
        {
            new FieldDescriptor("Group", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
        };
        public FieldDescriptor[] Fields => fields;

        /// <summary>
        /// Built once per type from the table above. It must be declared after fields because
        /// static initializers run in order, and a duplicate tag would throw on first use.
        /// </summary>
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
        public Dictionary<string, FieldDescriptor> FieldLookup => fieldLookup;

        public bool setField(string fieldName, bool value)
        {
            return false;
        }

        public bool setField(string fieldName, int value)
        {
            return false;
        }

        public bool setField(string fieldName, Object value)
        {
            if ("Group".Equals(fieldName))
            {
                ExtendArray(ref this.Group, (TGroup)value);
                return true;
            }

            if ("ErrorId".Equals(fieldName))
            {
                this.ErrorId = (string)value;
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

        public object getObjectField(string fieldName)
        {
            if ("Group".Equals(fieldName))
            {
                // Gives out the live array rather than a copy, or null if no Group was ever set.
                return this.Group;
            }

            if ("ErrorId".Equals(fieldName))
            {
                return this.ErrorId;
            }

            throw new ArgumentException();
        }
    }
}
