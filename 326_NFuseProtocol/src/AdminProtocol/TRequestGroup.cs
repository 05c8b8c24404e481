/*
 * Carries a group request made of one scope structure and an array of group-name structures, and
 * lets the XML runtime set and read them by tag. The descriptor table marks GroupName as an array
 * of structures. That is why setField receives a single TGroupName per call and hands it on
 * instead of assigning it.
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
    public sealed class TRequestGroup : BaseXmlMessage, XmlMessage
    {
        public TScope Scope;

        public TGroupName[] GroupName;

        private static readonly FieldDescriptor[] fields = new[]
        {
            new FieldDescriptor("Scope", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("GroupName", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
        };
        public FieldDescriptor[] Fields => fields;

        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);
        public Dictionary<string, FieldDescriptor> FieldLookup => fieldLookup;

        /// <summary>
        /// No member is a bool or an int, so both typed overloads reject every name by returning
        /// false.
        /// </summary>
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
            if ("Scope".Equals(fieldName))
            {
                this.Scope = (TScope)value;
                return true;
            }

            if ("GroupName".Equals(fieldName))
            {
                // The field is passed by ref so the base-class helper can replace the array
                // reference itself. A value that is not a TGroupName throws InvalidCastException
                // here.
                ExtendArray(ref this.GroupName, (TGroupName)value);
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
            if ("Scope".Equals(fieldName))
            {
                return this.Scope;
            }

            if ("GroupName".Equals(fieldName))
            {
                // Returns the array reference, which stays null until setField has been called for
                // GroupName.
                return this.GroupName;
            }

            throw new ArgumentException();
        }
    }
}
