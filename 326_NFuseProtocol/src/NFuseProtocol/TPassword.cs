/*
 * Holds a password element as two strings: an encoding entry described as an attribute, and a
 * Password entry described as the element's own value. Both are exposed through a shared
 * descriptor table and a lookup keyed by XmlTag. setField and getObjectField turn exact,
 * case-sensitive names into writes and reads of the public fields. The bool and int overloads have
 * nothing to serve here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
    public sealed class TPassword : BaseXmlMessage, XmlMessage
    {
        private static readonly FieldDescriptor[] fields = {
            new FieldDescriptor("encoding", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
            new FieldDescriptor("Password", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
        };

        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public string encoding;
        public string Password;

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
        /// Returns false for an unknown name, so the caller can tell the value was not taken. A
        /// value of any type other than string throws InvalidCastException from the cast.
        /// </summary>
        public bool setField(String fieldName, Object value)
        {
            
            if ("encoding".Equals(fieldName))
            {
                encoding = (String)value;
                return true;
            }
            
            if ("Password".Equals(fieldName))
            {
                Password = (String)value;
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
            
            if ("encoding".Equals(fieldName))
            {
                return encoding;
            }
            
            if ("Password".Equals(fieldName))
            {
                return Password;
            }
            // An unknown name throws here, unlike setField, which returns false for it. Reading an
            // unlisted name is therefore an error rather than a null result.
            throw new System.ArgumentException();
        }

    }
}
