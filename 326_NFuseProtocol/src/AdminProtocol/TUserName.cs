/*
 * Models a user-name element that carries a domain attribute and holds the name itself as element
 * text. It exposes those two strings to the XML runtime through the shared descriptor table, its
 * tag dictionary, and the object overloads of setField and getObjectField, which accept the same
 * two tags.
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
    public sealed class TUserName : BaseXmlMessage, XmlMessage
    {
        public string domain;

        public String UserName;

        /// <summary>
        /// The lower-case domain tag is an attribute on the element, while UserName, marked
        /// UM_CURRENT_ELEMENT_VALUE, is the text inside it.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new[]
        {
            new FieldDescriptor("domain", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
            new FieldDescriptor("UserName", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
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
        /// A null value is accepted and clears the string. A value that is not a string throws
        /// InvalidCastException before anything is stored.
        /// </summary>
        public bool setField(string fieldName, Object value)
        {
            if ("domain".Equals(fieldName))
            {
                this.domain = (string)value;
                return true;
            }

            if ("UserName".Equals(fieldName))
            {
                this.UserName = (string)value;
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
        /// Every key in FieldLookup resolves here, and any other name throws ArgumentException.
        /// </summary>
        public object getObjectField(string fieldName)
        {
            if ("domain".Equals(fieldName))
            {
                return this.domain;
            }

            if ("UserName".Equals(fieldName))
            {
                return this.UserName;
            }

            throw new ArgumentException();
        }
    }
}
