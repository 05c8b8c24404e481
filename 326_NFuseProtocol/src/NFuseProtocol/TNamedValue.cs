/*
 * Maps one named-value message between generic, name-based field access and four typed public
 * string fields. A static descriptor table lists the entries, three marked as attributes and one
 * as the element's own value, and a lookup keyed by each descriptor's XmlTag is built from that
 * table. setField and getObjectField compare names exactly and case-sensitively to read or write
 * the matching field. The class has no bool or int fields, so those setters return false and those
 * getters throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
    public sealed class TNamedValue : BaseXmlMessage, XmlMessage
    {
        /// <summary>
        /// The table is static, so every instance shares it, and Fields exposes it in this same
        /// order.
        /// </summary>
        private static readonly FieldDescriptor[] fields = {
            new FieldDescriptor("name", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
            new FieldDescriptor("type", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
            new FieldDescriptor("section", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
            new FieldDescriptor("NamedValue", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
        };

        /// <summary>
        /// This lookup is built once, during type initialization. A second descriptor with an
        /// existing XmlTag would make ToDictionary throw, and the type would then fail to
        /// initialize.
        /// </summary>
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public string name;
        public string type;
        public string section;
        public string NamedValue;

        public FieldDescriptor[] Fields { get { return fields; } }
        public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

        public bool setField(String fieldName, bool value)
        {
            
            return false;
        }

        public bool setField(String fieldName, int value)
        {
            return false;
        }

        /// <summary>
        /// An unlisted name returns false rather than throwing. A null fieldName matches nothing,
        /// because the literal is the receiver of Equals. A non-string value throws
        /// InvalidCastException from the cast, while null is stored as null.
        /// </summary>
        public bool setField(String fieldName, Object value)
        {
            
            if ("name".Equals(fieldName))
            {
                name = (String)value;
                return true;
            }
            
            if ("type".Equals(fieldName))
            {
                type = (String)value;
                return true;
            }
            
            if ("section".Equals(fieldName))
            {
                section = (String)value;
                return true;
            }
            
            if ("NamedValue".Equals(fieldName))
            {
                NamedValue = (String)value;
                return true;
            }
            return false;
        }

        public bool getBooleanField(String fieldName)
        {            
            throw new System.ArgumentException();
        }

        public int getIntField(String fieldName)
        {            
            throw new System.ArgumentException();
        }

        public int[] getIntArrayField(String fieldName)
        {            
            throw new System.ArgumentException();
        }

        public Object getObjectField(String fieldName)
        {
            
            if ("name".Equals(fieldName))
            {
                return name;
            }
            
            if ("type".Equals(fieldName))
            {
                return type;
            }
            
            if ("section".Equals(fieldName))
            {
                return section;
            }
            
            if ("NamedValue".Equals(fieldName))
            {
                return NamedValue;
            }
            throw new System.ArgumentException();
        }

    }
}
