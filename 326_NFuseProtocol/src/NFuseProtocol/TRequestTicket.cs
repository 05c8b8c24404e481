/*
 * Models a ticket request with three struct fields (credentials, ticket type, session context),
 * two text fields and one integer lifetime, TimetoLive. It is the one type in this set whose
 * descriptor table contains a UM_INT field, and that field is routed differently. setField(string,
 * int) and getIntField handle TimetoLive, while the object overloads handle the other five fields.
 * Shared static metadata describes all six fields for every instance.
 */
namespace NFuseProtocol
{
    using System.Collections.Generic;
    using System.Linq;
    using com.obrotro.xml.rt;
    /// <summary />
    public sealed class TRequestTicket : BaseXmlMessage, XmlMessage
    {
        /// <summary>
        /// TimetoLive is the lone UM_INT descriptor. Its value lives in an int field, which
        /// defaults to 0 rather than null when never set.
        /// </summary>
        private static readonly FieldDescriptor[] fields = { new FieldDescriptor("Credentials", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
                                                             new FieldDescriptor("TicketType", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
                                                             new FieldDescriptor("TicketTag", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
                                                             new FieldDescriptor("TimetoLive", FieldType.UM_INT, XmlType.UM_TEXT_VALUE),
                                                             new FieldDescriptor("LaunchRef", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
                                                             new FieldDescriptor("SessionContext", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME) };

        /// <summary>
        /// Built once per type and shared through FieldLookup; a duplicate XmlTag would make
        /// ToDictionary throw during type initialization.
        /// </summary>
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        /// <summary />
        public TCredentials Credentials;

        /// <summary />
        public TTicketType TicketType;

        /// <summary />
        public string TicketTag;

        /// <summary />
        public int TimetoLive;

        /// <summary />
        public string LaunchRef;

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
            // Only TimetoLive is accepted, and any other name returns false. The int is stored as
            // given with no range check, so zero or negative values are kept.
            if ("TimetoLive".Equals(fieldName))
            {
                TimetoLive = value;
                return true;
            }
            return false;
        }

        /// <summary />
        public bool setField(string fieldName, object value)
        {
            // TimetoLive has no branch here, so setting it with a boxed int through this overload
            // returns false; only the int overload can store it.
            if ("Credentials".Equals(fieldName))
            {
                Credentials = (TCredentials)value;
                return true;
            }

            if ("TicketType".Equals(fieldName))
            {
                TicketType = (TTicketType)value;
                return true;
            }

            if ("TicketTag".Equals(fieldName))
            {
                TicketTag = (string)value;
                return true;
            }

            if ("LaunchRef".Equals(fieldName))
            {
                LaunchRef = (string)value;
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
            // The int counterpart of getObjectField; it returns 0 if TimetoLive was never set,
            // since an int field cannot be null.
            if ("TimetoLive".Equals(fieldName))
            {
                return TimetoLive;
            }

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
            // TimetoLive is absent from this chain, so asking for it here throws
            // ArgumentException; getIntField is the way to read it.
            if ("Credentials".Equals(fieldName))
            {
                return Credentials;
            }

            if ("TicketType".Equals(fieldName))
            {
                return TicketType;
            }

            if ("TicketTag".Equals(fieldName))
            {
                return TicketTag;
            }

            if ("LaunchRef".Equals(fieldName))
            {
                return LaunchRef;
            }

            if ("SessionContext".Equals(fieldName))
            {
                return SessionContext;
            }

            // Null, unknown or differently cased names throw ArgumentException.
            throw new System.ArgumentException();
        }
    }
}
