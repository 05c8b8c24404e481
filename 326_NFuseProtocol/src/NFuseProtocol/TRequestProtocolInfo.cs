/*
 * Describes a message with a single struct-typed field, ServerAddress, and exposes it by name.
 * Every instance shares the static descriptor table and its lookup. Only the object overloads of
 * setField and getObjectField touch the one instance field, by comparing the requested name with
 * "ServerAddress"; the bool and int accessors match nothing.
 */
namespace NFuseProtocol
{
    using System.Collections.Generic;
    using System.Linq;
    using com.obrotro.xml.rt;
    /// <summary />
    public sealed class TRequestProtocolInfo : BaseXmlMessage, XmlMessage
    {
        /// <summary>
        /// UM_STRUCT marks a nested object value, so ServerAddress travels through the object
        /// overloads rather than the bool or int ones.
        /// </summary>
        private static readonly FieldDescriptor[] fields = { new FieldDescriptor("ServerAddress", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME) };

        /// <summary>
        /// Built once per type and keyed by each descriptor's XmlTag; a duplicate tag would make
        /// ToDictionary throw while the type initializes.
        /// </summary>
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        /// <summary />
        public TServerAddress ServerAddress;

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
            // The comparison is ordinal and case-sensitive, and a null name simply fails it and
            // yields false. A value of another type throws InvalidCastException from the cast.
            if ("ServerAddress".Equals(fieldName))
            {
                ServerAddress = (TServerAddress)value;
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
            // Returns null until ServerAddress has been set; any other name throws rather than
            // returning false.
            if ("ServerAddress".Equals(fieldName))
            {
                return ServerAddress;
            }
            throw new System.ArgumentException();
        }
    }
}
