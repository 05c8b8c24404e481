/*
 * Wraps a single TRemoteCredentials object, described as UM_STRUCT, as the content of a remote
 * request. setField accepts it only under the exact name RemoteCredentials and casts the supplied
 * object, throwing InvalidCastException for any other type. getObjectField returns the same
 * reference that was stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
    public sealed class TRemoteRequest : BaseXmlMessage, XmlMessage
    {
        private static readonly FieldDescriptor[] fields = {
            new FieldDescriptor("RemoteCredentials", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
        };

        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public TRemoteCredentials RemoteCredentials;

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

        public bool setField(String fieldName, Object value)
        {
            
            if ("RemoteCredentials".Equals(fieldName))
            {
                // Only the reference is assigned, so later changes to the credentials object are
                // visible through this request. Passing null clears the field.
                RemoteCredentials = (TRemoteCredentials)value;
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
            
            if ("RemoteCredentials".Equals(fieldName))
            {
                return RemoteCredentials;
            }
            // Any other name, including null, throws here, whereas setField returns false for it.
            throw new System.ArgumentException();
        }

    }
}
