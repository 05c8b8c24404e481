/*
 * Models a reconnect-session request carrying credentials, client identity strings, three repeated
 * string lists and a session context. Field metadata lives in a static descriptor array plus an
 * XmlTag-keyed dictionary, both shared by all instances. setField overwrites the scalar strings
 * and structs. The three UM_ARRAY_STRING fields instead receive one string per call through
 * ExtendArray, and getObjectField returns them whole. No descriptor is int or bool, so those
 * overloads return false or throw for every name.
 */
namespace NFuseProtocol
{
    using System.Collections.Generic;
    using System.Linq;
    using com.obrotro.xml.rt;
    /// <summary />
    public sealed class TRequestReconnectSessionData : BaseXmlMessage, XmlMessage
    {
        /// <summary>
        /// ClientName and DeviceId are single text values, the three UM_ARRAY_STRING entries hold
        /// repeated text values, and the UM_STRUCT entries hold nested objects such as TCredentials
        /// and TSessionContext.
        /// </summary>
        private static readonly FieldDescriptor[] fields = { new FieldDescriptor("Credentials", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
                                                             new FieldDescriptor("ClientName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
                                                             new FieldDescriptor("DeviceId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
                                                             new FieldDescriptor("ClientAddress", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
                                                             new FieldDescriptor("ServerType", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
                                                             new FieldDescriptor("ClientType", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
                                                             new FieldDescriptor("SessionType", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
                                                             new FieldDescriptor("SessionContext", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME) };

        /// <summary>
        /// Created once when the type initializes; FieldLookup hands out this same dictionary to
        /// every instance, and a duplicate XmlTag would make ToDictionary throw.
        /// </summary>
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        /// <summary />
        public TCredentials Credentials;

        /// <summary />
        public string ClientName;

        /// <summary />
        public string DeviceId;

        /// <summary />
        public TClientAddress ClientAddress;

        /// <summary />
        public string[] ServerType;

        /// <summary />
        public string[] ClientType;

        /// <summary />
        public string[] SessionType;

        /// <summary />
        public TSessionContext SessionContext;

        /// <summary />
        public FieldDescriptor[] Fields => fields;

        /// <summary />
        public Dictionary<string, FieldDescriptor> FieldLookup => fieldLookup;

        /// <summary />
        public bool setField(string fieldName, bool value)
        {
            return false;
        }

        /// <summary />
        public bool setField(string fieldName, int value)
        {
            return false;
        }

        /// <summary />
        public bool setField(string fieldName, object value)
        {
            // Each branch tests the name ordinally and case-sensitively, assigns through a cast,
            // and returns true. A null or unknown name falls through every test to false. A value
            // of the wrong type throws InvalidCastException before anything is assigned.
            if ("Credentials".Equals(fieldName))
            {
                Credentials = (TCredentials)value;
                return true;
            }

            if ("ClientName".Equals(fieldName))
            {
                ClientName = (string)value;
                return true;
            }

            if ("DeviceId".Equals(fieldName))
            {
                DeviceId = (string)value;
                return true;
            }

            if ("ClientAddress".Equals(fieldName))
            {
                ClientAddress = (TClientAddress)value;
                return true;
            }

            // Unlike the scalar branches, the repeated-string branches do not assign. They hand
            // the single string value to ExtendArray with the field passed by ref, which lets the
            // helper replace the array reference itself. Example: two calls naming "ServerType"
            // each pass one string against the same ServerType field.
            if ("ServerType"
                .Equals(fieldName))
            {
                ExtendArray(ref ServerType, (string)value);
                return true;
            }

            if ("ClientType"
                .Equals(fieldName))
            {
                ExtendArray(ref ClientType, (string)value);
                return true;
            }

            if ("SessionType"
                .Equals(fieldName))
            {
                ExtendArray(ref SessionType, (string)value);
                return true;
            }

            if ("SessionContext".Equals(fieldName))
            {
                SessionContext = (TSessionContext)value;
                return true;
            }
            return false;
        }

        /// <summary />
        public bool getBooleanField(string fieldName)
        {
            throw new System.ArgumentException();
        }

        /// <summary />
        public int getIntField(string fieldName)
        {
            throw new System.ArgumentException();
        }

        /// <summary />
        public int[] getIntArrayField(string fieldName)
        {
            throw new System.ArgumentException();
        }

        /// <summary />
        public object getObjectField(string fieldName)
        {
            // Returns the field reference itself, so the string arrays come back as the stored
            // array objects, and any field never set comes back null.
            if ("Credentials".Equals(fieldName))
            {
                return Credentials;
            }

            if ("ClientName".Equals(fieldName))
            {
                return ClientName;
            }

            if ("DeviceId".Equals(fieldName))
            {
                return DeviceId;
            }

            if ("ClientAddress".Equals(fieldName))
            {
                return ClientAddress;
            }

            if ("ServerType"
                .Equals(fieldName))
            {
                return ServerType;
            }

            if ("ClientType"
                .Equals(fieldName))
            {
                return ClientType;
            }

            if ("SessionType"
                .Equals(fieldName))
            {
                return SessionType;
            }

            if ("SessionContext".Equals(fieldName))
            {
                return SessionContext;
            }

            // Null, unknown or differently cased names throw ArgumentException here, whereas
            // setField reports them with false.
            throw new System.ArgumentException();
        }
    }
}
