/*
 * Models an address request as fifteen public fields: plain strings, nested message objects, and
 * three repeated entries (Flags as strings, ClientCookie and ClientZone as structs). The static
 * descriptor table feeds the shared lookup. setField(String, Object) routes each exact,
 * case-sensitive name to its field: each call overwrites a scalar entry, while array entries are
 * passed by ref to ExtendArray. getObjectField uses the same names and returns the stored
 * references. Nested objects, such as TRemoteRequest and the TRemoteCredentials inside it, must be
 * built by the caller and handed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
    public sealed class TRequestAddress : BaseXmlMessage, XmlMessage
    {
        /// <summary>
        /// String entries, single or repeated, use UM_TEXT_VALUE, and struct entries, single or
        /// repeated, use UM_CURRENT_ELEMENT_NAME. No entry is an attribute or an int, so the bool
        /// and int accessors have nothing to serve. setField and getObjectField test names written
        /// out in code rather than reading this table, so an entry added here is not reachable
        /// through them without its own branches.
        /// </summary>
        private static readonly FieldDescriptor[] fields = {
            new FieldDescriptor("Name", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("ClientName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ClientAddress", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("ServerAddress", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("Flags", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("Credentials", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("ClientType", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ClientCookie", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("RetryKey", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("DeviceId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("SessionSettings", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("SessionContext", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("RemoteRequest", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("AnonymousActions", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("ClientZone", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
        };

        /// <summary>
        /// Keyed by XmlTag, which must be distinct across all fifteen descriptors; a repeated tag
        /// would make ToDictionary throw during type initialization.
        /// </summary>
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public TName Name;
        public String ClientName;
        public TClientAddress ClientAddress;
        public TServerAddress ServerAddress;
        /// <summary>
        /// Flags, ClientCookie and ClientZone start out null, and this class changes them only
        /// through ExtendArray in setField, one value per call.
        /// </summary>
        public String[] Flags;
        public TCredentials Credentials;
        public String ClientType;
        public TClientCookie[] ClientCookie;
        public String RetryKey;
        public String DeviceId;
        public TSessionSettings SessionSettings;
        public TSessionContext SessionContext;
        public TRemoteRequest RemoteRequest;
        public TAnonymousActions AnonymousActions;
        public TClientZone[] ClientZone;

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
        /// Names are tested in descriptor order, and each branch returns on its match, so the order
        /// affects only how many comparisons run. A value whose type does not fit the cast for its
        /// name throws InvalidCastException. An unknown or null name falls through to false.
        /// </summary>
        public bool setField(String fieldName, Object value)
        {
            
            if ("Name".Equals(fieldName))
            {
                Name = (TName)value;
                return true;
            }
            
            if ("ClientName".Equals(fieldName))
            {
                ClientName = (String)value;
                return true;
            }
            
            if ("ClientAddress".Equals(fieldName))
            {
                ClientAddress = (TClientAddress)value;
                return true;
            }
            
            if ("ServerAddress".Equals(fieldName))
            {
                ServerAddress = (TServerAddress)value;
                return true;
            }
            
            if ("Flags".Equals(fieldName))
            {
                // Unlike the scalar branches, this one never assigns Flags itself; the reference
                // is handed by ref so ExtendArray can replace it.
                ExtendArray(ref Flags, (String)value);
                return true;
            }
            
            if ("Credentials".Equals(fieldName))
            {
                Credentials = (TCredentials)value;
                return true;
            }
            
            if ("ClientType".Equals(fieldName))
            {
                ClientType = (String)value;
                return true;
            }
            
            if ("ClientCookie".Equals(fieldName))
            {
                ExtendArray(ref ClientCookie, (TClientCookie)value);
                return true;
            }
            
            if ("RetryKey".Equals(fieldName))
            {
                RetryKey = (String)value;
                return true;
            }
            
            if ("DeviceId".Equals(fieldName))
            {
                DeviceId = (String)value;
                return true;
            }
            
            if ("SessionSettings".Equals(fieldName))
            {
                SessionSettings = (TSessionSettings)value;
                return true;
            }
            
            if ("SessionContext".Equals(fieldName))
            {
                SessionContext = (TSessionContext)value;
                return true;
            }
            
            if ("RemoteRequest".Equals(fieldName))
            {
                // The nested request is stored as given, so its RemoteCredentials and the objects
                // beneath it stay shared with the caller.
                RemoteRequest = (TRemoteRequest)value;
                return true;
            }
            
            if ("AnonymousActions".Equals(fieldName))
            {
                AnonymousActions = (TAnonymousActions)value;
                return true;
            }
            
            if ("ClientZone".Equals(fieldName))
            {
                ExtendArray(ref ClientZone, (TClientZone)value);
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

        /// <summary>
        /// Array entries come back as the array reference itself, so a caller that changes its
        /// elements changes this message's state.
        /// </summary>
        public Object getObjectField(String fieldName)
        {
            
            if ("Name".Equals(fieldName))
            {
                return Name;
            }
            
            if ("ClientName".Equals(fieldName))
            {
                return ClientName;
            }
            
            if ("ClientAddress".Equals(fieldName))
            {
                return ClientAddress;
            }
            
            if ("ServerAddress".Equals(fieldName))
            {
                return ServerAddress;
            }
            
            if ("Flags".Equals(fieldName))
            {
                return Flags;
            }
            
            if ("Credentials".Equals(fieldName))
            {
                return Credentials;
            }
            
            if ("ClientType".Equals(fieldName))
            {
                return ClientType;
            }
            
            if ("ClientCookie".Equals(fieldName))
            {
                return ClientCookie;
            }
            
            if ("RetryKey".Equals(fieldName))
            {
                return RetryKey;
            }
            
            if ("DeviceId".Equals(fieldName))
            {
                return DeviceId;
            }
            
            if ("SessionSettings".Equals(fieldName))
            {
                return SessionSettings;
            }
            
            if ("SessionContext".Equals(fieldName))
            {
                return SessionContext;
            }
            
            if ("RemoteRequest".Equals(fieldName))
            {
                return RemoteRequest;
            }
            
            if ("AnonymousActions".Equals(fieldName))
            {
                return AnonymousActions;
            }
            
            if ("ClientZone".Equals(fieldName))
            {
                return ClientZone;
            }
            // An unlisted name throws ArgumentException with no message, while setField returns
            // false for the same name.
            throw new System.ArgumentException();
        }

    }
}
