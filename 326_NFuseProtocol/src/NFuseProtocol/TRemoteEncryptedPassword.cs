/*
 * Carries an encrypted password as element text plus two attributes, and algVersion is the only
 * int field in this class. algVersion is declared UM_INT and is reached through the int overloads,
 * while encoding and the password text go through the Object overloads. Callers must pick the
 * overload that matches the descriptor's FieldType. Passing algVersion to setField(String, Object)
 * returns false, and asking getObjectField for it throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
    public sealed class TRemoteEncryptedPassword : BaseXmlMessage, XmlMessage
    {
        private static readonly FieldDescriptor[] fields = {
            new FieldDescriptor("encoding", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
            new FieldDescriptor("algVersion", FieldType.UM_INT, XmlType.UM_ATTRIBUTE),
            new FieldDescriptor("RemoteEncryptedPassword", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
        };

        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public string encoding;
        /// <summary>
        /// Defaults to 0 until it is set, so an unset version cannot be told apart from an explicit
        /// 0.
        /// </summary>
        public int algVersion;
        public String RemoteEncryptedPassword;

        public FieldDescriptor[] Fields { get { return fields; } }
        public Dictionary<string, FieldDescriptor> FieldLookup { get { return fieldLookup; } }

        public bool setField(String fieldName, bool value)
        {
            
            return false;
        }

        /// <summary>
        /// The int is stored directly with no cast. Any other name returns false, including the two
        /// string entries.
        /// </summary>
        public bool setField(String fieldName, int value)
        {
            if ("algVersion".Equals(fieldName))
            {
                algVersion = value;
                return true;
            }
            
            
            return false;
        }

        public bool setField(String fieldName, Object value)
        {
            
            if ("encoding".Equals(fieldName))
            {
                encoding = (String)value;
                return true;
            }
            
            if ("RemoteEncryptedPassword".Equals(fieldName))
            {
                RemoteEncryptedPassword = (String)value;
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
            // Only algVersion can be read as an int. Asking for encoding here throws, even though
            // encoding is a listed field.
            if ("algVersion".Equals(fieldName))
            {
                return algVersion;
            }
            
            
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
            
            if ("RemoteEncryptedPassword".Equals(fieldName))
            {
                return RemoteEncryptedPassword;
            }
            throw new System.ArgumentException();
        }

    }
}
