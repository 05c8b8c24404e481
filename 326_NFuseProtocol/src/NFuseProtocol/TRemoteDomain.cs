/*
 * Holds a domain value together with a type attribute. Here the entry named RemoteDomain is a
 * string described as the current element's value. TRemoteCredentials lists the same tag as a
 * struct, so which descriptor applies depends on which class's lookup resolves the tag. Access
 * goes through exact-name setField and getObjectField over the two public strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
    public sealed class TRemoteDomain : BaseXmlMessage, XmlMessage
    {
        private static readonly FieldDescriptor[] fields = {
            new FieldDescriptor("type", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
            new FieldDescriptor("RemoteDomain", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
        };

        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public string type;
        public String RemoteDomain;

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
        /// Returns false for an unknown name. Both accepted entries need a string or null; any
        /// other type throws InvalidCastException.
        /// </summary>
        public bool setField(String fieldName, Object value)
        {
            
            if ("type".Equals(fieldName))
            {
                type = (String)value;
                return true;
            }
            
            if ("RemoteDomain".Equals(fieldName))
            {
                RemoteDomain = (String)value;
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
            
            if ("type".Equals(fieldName))
            {
                return type;
            }
            
            if ("RemoteDomain".Equals(fieldName))
            {
                return RemoteDomain;
            }
            // A name that setField would reject throws here instead of returning null. A null
            // result therefore means a listed field that currently holds null.
            throw new System.ArgumentException();
        }

    }
}
