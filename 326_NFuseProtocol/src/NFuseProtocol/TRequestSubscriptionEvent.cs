/*
 * Models a subscription-event request holding four text fields and one credentials struct. A
 * static descriptor array lists them in table order, and a dictionary keyed by XmlTag indexes the
 * same descriptors for all instances. Values enter through setField(string, object) and leave
 * through getObjectField. Each of these is a chain of ordinal name tests, ending in false or in
 * ArgumentException respectively. The bool and int overloads have no matching fields and refuse
 * every name.
 */
namespace NFuseProtocol
{
    using System.Collections.Generic;
    using System.Linq;
    using com.obrotro.xml.rt;
    /// <summary />
    public sealed class TRequestSubscriptionEvent : BaseXmlMessage, XmlMessage
    {
        /// <summary>
        /// Four UM_STRING text values plus the UM_STRUCT Credentials; none is bool or int, which is
        /// why those overloads never match.
        /// </summary>
        private static readonly FieldDescriptor[] fields = { new FieldDescriptor("InName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
                                                             new FieldDescriptor("Credentials", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
                                                             new FieldDescriptor("SubscribeAction", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
                                                             new FieldDescriptor("UserQuestionResponse", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
                                                             new FieldDescriptor("Locale", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE) };

        /// <summary>
        /// Shared static instance; FieldLookup returns this same dictionary, so any change made
        /// through it is seen by every TRequestSubscriptionEvent.
        /// </summary>
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        /// <summary />
        public string InName;

        /// <summary />
        public TCredentials Credentials;

        /// <summary />
        public string SubscribeAction;

        /// <summary />
        public string UserQuestionResponse;

        /// <summary />
        public string Locale;

        /// <summary />
        public FieldDescriptor[] Fields => fields;

        /// <summary />
        public Dictionary<string, FieldDescriptor> FieldLookup => fieldLookup;

        /// <summary />
        public bool setField(string fieldName, bool value)
        {
            // Always false, because no field here takes a bool.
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
            // Tests run in declaration order and stop at the first match. Because the names are
            // distinct, order affects only how many comparisons a name costs before it matches or
            // falls through.
            if ("InName".Equals(fieldName))
            {
                InName = (string)value;
                return true;
            }

            // Credentials is cast to TCredentials, so passing any other non-null object throws
            // InvalidCastException rather than returning false.
            if ("Credentials".Equals(fieldName))
            {
                Credentials = (TCredentials)value;
                return true;
            }

            if ("SubscribeAction".Equals(fieldName))
            {
                SubscribeAction = (string)value;
                return true;
            }

            if ("UserQuestionResponse".Equals(fieldName))
            {
                UserQuestionResponse = (string)value;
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
            // Mirrors setField's set of names and returns whatever was last stored, or null for a
            // field never set.
            if ("InName".Equals(fieldName))
            {
                return InName;
            }

            if ("Credentials".Equals(fieldName))
            {
                return Credentials;
            }

            if ("SubscribeAction".Equals(fieldName))
            {
                return SubscribeAction;
            }

            if ("UserQuestionResponse".Equals(fieldName))
            {
                return UserQuestionResponse;
            }

            if ("Locale".Equals(fieldName))
            {
                return Locale;
            }

            // Reached for null, unknown or differently cased names.
            throw new System.ArgumentException();
        }
    }
}
