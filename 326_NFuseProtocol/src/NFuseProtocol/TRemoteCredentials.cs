/*
 * Groups the remote-login data: a type attribute, text strings for the user name and ticket hash,
 * and two nested messages (TRemoteDomain and TRemoteEncryptedPassword) listed as UM_STRUCT. For
 * the struct entries, setField casts the supplied object to the declared type and stores that
 * reference. getObjectField hands back the same references, so nested messages are shared with the
 * caller and not copied here. Names are matched exactly and case-sensitively. An unmatched name
 * gives false on set and ArgumentException on get.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
    public sealed class TRemoteCredentials : BaseXmlMessage, XmlMessage
    {
        /// <summary>
        /// The struct entries use XmlType.UM_CURRENT_ELEMENT_NAME, while the plain strings use
        /// UM_ATTRIBUTE or UM_TEXT_VALUE. The tag strings given here are the same names tested in
        /// setField and getObjectField.
        /// </summary>
        private static readonly FieldDescriptor[] fields = {
            new FieldDescriptor("type", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
            new FieldDescriptor("RemoteUserName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("RemoteDomain", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("RemoteEncryptedPassword", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("RemoteTicketHash", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
        };

        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public string type;
        public String RemoteUserName;
        public TRemoteDomain RemoteDomain;
        public TRemoteEncryptedPassword RemoteEncryptedPassword;
        public String RemoteTicketHash;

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
            
            if ("type".Equals(fieldName))
            {
                type = (String)value;
                return true;
            }
            
            if ("RemoteUserName".Equals(fieldName))
            {
                RemoteUserName = (String)value;
                return true;
            }
            
            if ("RemoteDomain".Equals(fieldName))
            {
                // Any other class throws InvalidCastException, so the caller must already have
                // built a TRemoteDomain for this entry. Passing null clears the field.
                RemoteDomain = (TRemoteDomain)value;
                return true;
            }
            
            if ("RemoteEncryptedPassword".Equals(fieldName))
            {
                RemoteEncryptedPassword = (TRemoteEncryptedPassword)value;
                return true;
            }
            
            if ("RemoteTicketHash".Equals(fieldName))
            {
                RemoteTicketHash = (String)value;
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
            
            if ("RemoteUserName".Equals(fieldName))
            {
                return RemoteUserName;
            }
            
            if ("RemoteDomain".Equals(fieldName))
            {
                return RemoteDomain;
            }
            
            if ("RemoteEncryptedPassword".Equals(fieldName))
            {
                return RemoteEncryptedPassword;
            }
            
            if ("RemoteTicketHash".Equals(fieldName))
            {
                return RemoteTicketHash;
            }
            // Every listed name is a string or a nested object, which is why this getter serves
            // them all and the bool and int getters serve none.
            throw new System.ArgumentException();
        }

    }
}
