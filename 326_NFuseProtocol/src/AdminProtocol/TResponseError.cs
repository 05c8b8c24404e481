/*
 * Represents a bare error reply holding one ErrorId string read from element text and mapped by
 * tag for the XML runtime. Its field table, setters and getters mirror the password-change reply,
 * and the object setter and getter both recognise only ErrorId.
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
    public sealed class TResponseError : BaseXmlMessage, XmlMessage
    {
        public String ErrorId;

        private static readonly FieldDescriptor[] fields = new[]
        {
            new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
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
        /// Only the exact, case-sensitive name ErrorId is accepted. Any other name leaves the
        /// object untouched and returns false, while a non-string value throws
        /// InvalidCastException.
        /// </summary>
        public bool setField(string fieldName, Object value)
        {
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

        /// <summary>
        /// Unlike setField, an unknown name here throws ArgumentException instead of returning
        /// false.
        /// </summary>
        public object getObjectField(string fieldName)
        {
            if ("ErrorId".Equals(fieldName))
            {
                return this.ErrorId;
            }

            throw new ArgumentException();
        }
    }
}
