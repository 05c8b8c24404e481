/*
 * Models a subscription-status request with three text fields, InName, SubscriptionId and Locale,
 * and a Credentials struct. The type-wide descriptor array and tag lookup describe these four
 * fields. The object overloads of setField and getObjectField map each name to its instance field
 * by ordinal comparison. Every other accessor rejects: the bool and int setters return false, and
 * the typed getters throw ArgumentException.
 */
namespace NFuseProtocol
{
    using System.Collections.Generic;
    using System.Linq;
    using com.obrotro.xml.rt;
    /// <summary />
    public sealed class TRequestSubscriptionStatus : BaseXmlMessage, XmlMessage
    {
        /// <summary>
        /// Table order puts SubscriptionId between InName and Credentials, and the accessors test
        /// names in that same order.
        /// </summary>
        private static readonly FieldDescriptor[] fields = { new FieldDescriptor("InName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
                                                             new FieldDescriptor("SubscriptionId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
                                                             new FieldDescriptor("Credentials", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
                                                             new FieldDescriptor("Locale", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE) };

        /// <summary>
        /// Built once when the type initializes; duplicate XmlTag values would make ToDictionary
        /// throw and leave the type unusable.
        /// </summary>
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        /// <summary />
        public string InName;

        /// <summary />
        public string SubscriptionId;

        /// <summary />
        public TCredentials Credentials;

        /// <summary />
        public string Locale;

        /// <summary />
        public FieldDescriptor[] Fields => fields;

        /// <summary />
        public Dictionary<string, FieldDescriptor> FieldLookup => fieldLookup;

        /// <summary />
        public bool setField(string fieldName, bool value)
        {
            // Always false, since none of the four fields is boolean.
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
            // Example: setField("Locale", "en") fails three tests, stores the string and returns
            // true. setField("locale", "en") matches nothing because the comparison is
            // case-sensitive, so it returns false.
            if ("InName".Equals(fieldName))
            {
                InName = (string)value;
                return true;
            }

            if ("SubscriptionId".Equals(fieldName))
            {
                SubscriptionId = (string)value;
                return true;
            }

            if ("Credentials".Equals(fieldName))
            {
                Credentials = (TCredentials)value;
                return true;
            }

            if ("Locale".Equals(fieldName))
            {
                Locale = (string)value;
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
            // Returns stored values typed as object, so callers must cast Credentials back to
            // TCredentials themselves.
            if ("InName".Equals(fieldName))
            {
                return InName;
            }

            if ("SubscriptionId".Equals(fieldName))
            {
                return SubscriptionId;
            }

            if ("Credentials".Equals(fieldName))
            {
                return Credentials;
            }

            if ("Locale".Equals(fieldName))
            {
                return Locale;
            }

            // Unknown or null names end here with ArgumentException, while setField signals the
            // same names with false.
            throw new System.ArgumentException();
        }
    }
}
