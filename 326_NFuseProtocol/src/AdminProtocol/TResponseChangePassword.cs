/*
 * Represents a password-change reply whose only content is an ErrorId string taken from element
 * text. The static descriptor table and its tag dictionary are shared by every instance and
 * describe that single field to the XML runtime. The runtime fills the field through setField and
 * reads it through getObjectField.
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
    public sealed class TResponseChangePassword : BaseXmlMessage, XmlMessage
    {
        public string ErrorId;

        private static readonly FieldDescriptor[] fields = new[]
        {
            new FieldDescriptor("ErrorId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
        };
        /// <summary>
        /// Returns the shared static array itself, so a change made through it is seen by every
        /// instance.
        /// </summary>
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

        public bool setField(string fieldName, Object value)
        {
            if ("ErrorId".Equals(fieldName))
            {
                this.ErrorId = (string)value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// There are no bool or int members, so every typed getter throws ArgumentException for any
        /// name, including ErrorId.
        /// </summary>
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
            if ("ErrorId".Equals(fieldName))
            {
                return this.ErrorId;
            }

            throw new ArgumentException();
        }
    }
}
