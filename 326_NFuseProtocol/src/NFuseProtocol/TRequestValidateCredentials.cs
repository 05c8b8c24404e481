/*
 * Models a credential-validation request with the same two fields as the user-info request: a
 * Credentials struct and a DesiredInfo string. Shared static field metadata and a tag lookup
 * describe them. Name-matched setField and getObjectField move the values in and out, and the
 * other accessors reject every name.
 */
namespace NFuseProtocol
{
    using System.Collections.Generic;
    using System.Linq;
    using com.obrotro.xml.rt;
    /// <summary />
    public sealed class TRequestValidateCredentials : BaseXmlMessage, XmlMessage
    {
        /// <summary>
        /// The descriptor list matches TRequestUserInfo entry for entry, but each class builds its
        /// own static table and lookup.
        /// </summary>
        private static readonly FieldDescriptor[] fields = { new FieldDescriptor("Credentials", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME), new FieldDescriptor("DesiredInfo", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE) };

        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        /// <summary />
        public TCredentials Credentials;

        /// <summary />
        public string DesiredInfo;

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
            // Setting the same name twice keeps only the later value. Unknown names return false
            // without touching any field.
            if ("Credentials".Equals(fieldName))
            {
                Credentials = (TCredentials)value;
                return true;
            }

            if ("DesiredInfo".Equals(fieldName))
            {
                DesiredInfo = (string)value;
                return true;
            }
            return false;
        }

        /// <summary />
        public bool getBooleanField(string fieldName)
        {
            // No boolean field exists, so this throws for every name, null included.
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
            // Unknown names throw ArgumentException, unlike setField, which signals them with
            // false.
            if ("Credentials".Equals(fieldName))
            {
                return Credentials;
            }

            if ("DesiredInfo".Equals(fieldName))
            {
                return DesiredInfo;
            }

            throw new System.ArgumentException();
        }
    }
}
