/*
 * Holds a password-change request as five public fields and maps between field names and those
 * fields for the shared XML runtime. A static descriptor table gives each field's tag, value kind
 * and XML placement, and a dictionary keyed by tag is built from it once per type. A reader fills
 * an instance through the object overload of setField, and a writer reads it back through
 * getObjectField. Both methods match the same five names.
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
    public sealed class TRequestChangePassword : BaseXmlMessage, XmlMessage
    {
        public String UserName;

        public TDomain Domain;

        public String OldPassword;

        public String NewPassword;

        public THash Hash;

        /// <summary>
        /// UserName, OldPassword and NewPassword are plain strings read from element text, while
        /// Domain and Hash are marked as structures placed by element name.
        /// </summary>
        private static readonly FieldDescriptor[] fields = new[]
        {
            new FieldDescriptor("UserName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("Domain", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("OldPassword", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("NewPassword", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("Hash", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
        };
        public FieldDescriptor[] Fields => fields;

        /// <summary>
        /// This must stay below fields because static initializers run in text order, so moving it
        /// up would pass a null array to ToDictionary. A repeated tag would make ToDictionary throw
        /// when the type is first used.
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

        /// <summary>
        /// Names are matched case-sensitively, and an unknown or null name returns false rather
        /// than throwing. A value of the wrong type throws InvalidCastException from the cast,
        /// while null simply clears the field.
        /// </summary>
        public bool setField(string fieldName, Object value)
        {
            if ("UserName".Equals(fieldName))
            {
                this.UserName = (string)value;
                return true;
            }

            if ("Domain".Equals(fieldName))
            {
                this.Domain = (TDomain)value;
                return true;
            }

            if ("OldPassword".Equals(fieldName))
            {
                this.OldPassword = (string)value;
                return true;
            }

            if ("NewPassword".Equals(fieldName))
            {
                this.NewPassword = (string)value;
                return true;
            }

            if ("Hash".Equals(fieldName))
            {
                this.Hash = (THash)value;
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
            if ("UserName".Equals(fieldName))
            {
                return this.UserName;
            }

            if ("Domain".Equals(fieldName))
            {
                return this.Domain;
            }

            if ("OldPassword".Equals(fieldName))
            {
                return this.OldPassword;
            }

            if ("NewPassword".Equals(fieldName))
            {
                return this.NewPassword;
            }

            if ("Hash".Equals(fieldName))
            {
                return this.Hash;
            }

            throw new ArgumentException();
        }
    }
}
