/*
 * Models a scope element whose traverse and type values come from XML attributes and whose Scope
 * value is the text of the element itself, per the XmlType table. All three members are plain
 * strings, so the object setter and getter handle every member and the bool and int overloads
 * accept none.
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
    public sealed class TScope : BaseXmlMessage, XmlMessage
    {
        public string traverse;

        public string type;

        public string Scope;

        /// <summary>
        /// The XmlType value decides placement. For example, traverse and type are marked
        /// UM_ATTRIBUTE, so they sit on the tag as name="value" pairs. Scope is marked
        /// UM_CURRENT_ELEMENT_VALUE, so it is the text between the element's opening and closing
        /// tags.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new[]
        {
            new FieldDescriptor("traverse", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
            new FieldDescriptor("type", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
            new FieldDescriptor("Scope", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
        };
        public FieldDescriptor[] Fields => fields;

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

        /// <summary>
        /// Checks names in table order with case-sensitive matches. The lower-case member names
        /// must match their tags exactly, so "Type" or "Traverse" returns false.
        /// </summary>
        public bool setField(string fieldName, Object value)
        {
            if ("traverse".Equals(fieldName))
            {
                this.traverse = (string)value;
                return true;
            }

            if ("type".Equals(fieldName))
            {
                this.type = (string)value;
                return true;
            }

            if ("Scope".Equals(fieldName))
            {
                this.Scope = (string)value;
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
            if ("traverse".Equals(fieldName))
            {
                return this.traverse;
            }

            if ("type".Equals(fieldName))
            {
                return this.type;
            }

            if ("Scope".Equals(fieldName))
            {
                return this.Scope;
            }

            throw new ArgumentException();
        }
    }
}
