/*
 * Models a server-data request with two plain text fields, ServerType and ClientType, mapped by
 * name. A shared static descriptor table and tag lookup describe both fields. The object overloads
 * of setField and getObjectField move values in and out using ordinal name comparison.
 */
namespace NFuseProtocol
{
    using System.Collections.Generic;
    using System.Linq;
    using com.obrotro.xml.rt;
    /// <summary />
    public sealed class TRequestServerData : BaseXmlMessage, XmlMessage
    {
        /// <summary>
        /// Here ServerType and ClientType are single UM_STRING values, so setField assigns them
        /// directly instead of passing them to ExtendArray as the reconnect request does with its
        /// array-typed fields of the same names.
        /// </summary>
        private static readonly FieldDescriptor[] fields = { new FieldDescriptor("ServerType", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE), new FieldDescriptor("ClientType", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE) };

        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        /// <summary />
        public string ServerType;

        /// <summary />
        public string ClientType;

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
            // A second call with the same name replaces the earlier string. A non-string value
            // throws InvalidCastException, and null is stored as null.
            if ("ServerType".Equals(fieldName))
            {
                ServerType = (string)value;
                return true;
            }

            if ("ClientType".Equals(fieldName))
            {
                ClientType = (string)value;
                return true;
            }
            return false;
        }

        /// <summary />
        public bool getBooleanField(string fieldName)
        {
            // The table has no boolean field, so every name, null included, throws
            // ArgumentException.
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
            // Returns null for either field until it is set; names are matched case-sensitively.
            if ("ServerType".Equals(fieldName))
            {
                return ServerType;
            }

            if ("ClientType".Equals(fieldName))
            {
                return ClientType;
            }

            throw new System.ArgumentException();
        }
    }
}
