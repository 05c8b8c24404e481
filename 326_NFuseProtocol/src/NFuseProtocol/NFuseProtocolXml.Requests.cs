// Requests of the NFuse protocol that the marshaller's tag list names beside their responses and that no
// file held; written from their callers (321's session, desktop and launch-reference transactions).
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
    /// <summary>
    /// Base of the requests that end a user's sessions (log off or disconnect): the user, the client
    /// device, the server and client types of the sessions and the tickets the client still holds.
    /// </summary>
    public abstract class TRequestUserSessions : BaseXmlMessage
    {
        private static readonly FieldDescriptor[] fields =
        {
            new FieldDescriptor("Credentials", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("ClientName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("DeviceId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ServerType", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ClientType", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("Tickets", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("SessionContext", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
        };
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public TCredentials Credentials;
        public string ClientName;
        public string DeviceId;
        public string[] ServerType;
        public string[] ClientType;
        public TTickets Tickets;
        public TSessionContext SessionContext;

        public FieldDescriptor[] Fields => fields;

        public Dictionary<string, FieldDescriptor> FieldLookup => fieldLookup;

        public bool setField(string fieldName, bool value)
        {
            return false;
        }

        public bool setField(string fieldName, int value)
        {
            return false;
        }

        public bool setField(string fieldName, object value)
        {
            switch (fieldName)
            {
                case "Credentials": Credentials = (TCredentials)value; return true;
                case "ClientName": ClientName = (string)value; return true;
                case "DeviceId": DeviceId = (string)value; return true;
                case "ServerType": ExtendArray(ref ServerType, (string)value); return true;
                case "ClientType": ExtendArray(ref ClientType, (string)value); return true;
                case "Tickets": Tickets = (TTickets)value; return true;
                case "SessionContext": SessionContext = (TSessionContext)value; return true;
            }
            return false;
        }

        public bool getBooleanField(string fieldName)
        {
            throw new ArgumentException();
        }

        public int getIntField(string fieldName)
        {
            throw new ArgumentException();
        }

        public int[] getIntArrayField(string fieldName)
        {
            throw new ArgumentException();
        }

        public object getObjectField(string fieldName)
        {
            switch (fieldName)
            {
                case "Credentials": return Credentials;
                case "ClientName": return ClientName;
                case "DeviceId": return DeviceId;
                case "ServerType": return ServerType;
                case "ClientType": return ClientType;
                case "Tickets": return Tickets;
                case "SessionContext": return SessionContext;
            }
            throw new ArgumentException();
        }
    }

    /// <summary>Logs off the user's sessions.</summary>
    public sealed class TRequestLogoffUserSessions : TRequestUserSessions, XmlMessage
    {
    }

    /// <summary>Disconnects the user's sessions.</summary>
    public sealed class TRequestDisconnectUserSessions : TRequestUserSessions, XmlMessage
    {
    }

    /// <summary>
    /// Asks the farm to assign a machine of a desktop group to the user: the desktop's name and display
    /// name, the user and the client.
    /// </summary>
    public sealed class TRequestDesktopAssignment : BaseXmlMessage, XmlMessage
    {
        private static readonly FieldDescriptor[] fields =
        {
            new FieldDescriptor("Name", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("FName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("Credentials", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("ClientName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ClientAddress", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("SessionContext", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
        };
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public TName Name;
        public string FName;
        public TCredentials Credentials;
        public string ClientName;
        public TClientAddress ClientAddress;
        public TSessionContext SessionContext;

        public FieldDescriptor[] Fields => fields;

        public Dictionary<string, FieldDescriptor> FieldLookup => fieldLookup;

        public bool setField(string fieldName, bool value)
        {
            return false;
        }

        public bool setField(string fieldName, int value)
        {
            return false;
        }

        public bool setField(string fieldName, object value)
        {
            switch (fieldName)
            {
                case "Name": Name = (TName)value; return true;
                case "FName": FName = (string)value; return true;
                case "Credentials": Credentials = (TCredentials)value; return true;
                case "ClientName": ClientName = (string)value; return true;
                case "ClientAddress": ClientAddress = (TClientAddress)value; return true;
                case "SessionContext": SessionContext = (TSessionContext)value; return true;
            }
            return false;
        }

        public bool getBooleanField(string fieldName)
        {
            throw new ArgumentException();
        }

        public int getIntField(string fieldName)
        {
            throw new ArgumentException();
        }

        public int[] getIntArrayField(string fieldName)
        {
            throw new ArgumentException();
        }

        public object getObjectField(string fieldName)
        {
            switch (fieldName)
            {
                case "Name": return Name;
                case "FName": return FName;
                case "Credentials": return Credentials;
                case "ClientName": return ClientName;
                case "ClientAddress": return ClientAddress;
                case "SessionContext": return SessionContext;
            }
            throw new ArgumentException();
        }
    }

    /// <summary>
    /// Asks for a launch reference: a reference the client later hands in for the ticket of a launch
    /// of the given type, valid for TimetoLive seconds.
    /// </summary>
    public sealed class TRequestLaunchRef : BaseXmlMessage, XmlMessage
    {
        private static readonly FieldDescriptor[] fields =
        {
            new FieldDescriptor("Credentials", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("LaunchType", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("TicketTag", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("TimetoLive", FieldType.UM_INT, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("DeviceId", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("SessionSharingKey", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("SessionContext", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
        };
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public TCredentials Credentials;
        public string LaunchType;
        public string TicketTag;
        public int TimetoLive;
        public string DeviceId;
        public string SessionSharingKey;
        public TSessionContext SessionContext;

        public FieldDescriptor[] Fields => fields;

        public Dictionary<string, FieldDescriptor> FieldLookup => fieldLookup;

        public bool setField(string fieldName, bool value)
        {
            return false;
        }

        public bool setField(string fieldName, int value)
        {
            if ("TimetoLive".Equals(fieldName))
            {
                TimetoLive = value;
                return true;
            }
            return false;
        }

        public bool setField(string fieldName, object value)
        {
            switch (fieldName)
            {
                case "Credentials": Credentials = (TCredentials)value; return true;
                case "LaunchType": LaunchType = (string)value; return true;
                case "TicketTag": TicketTag = (string)value; return true;
                case "DeviceId": DeviceId = (string)value; return true;
                case "SessionSharingKey": SessionSharingKey = (string)value; return true;
                case "SessionContext": SessionContext = (TSessionContext)value; return true;
            }
            return false;
        }

        public bool getBooleanField(string fieldName)
        {
            throw new ArgumentException();
        }

        public int getIntField(string fieldName)
        {
            if ("TimetoLive".Equals(fieldName))
            {
                return TimetoLive;
            }
            throw new ArgumentException();
        }

        public int[] getIntArrayField(string fieldName)
        {
            throw new ArgumentException();
        }

        public object getObjectField(string fieldName)
        {
            switch (fieldName)
            {
                case "Credentials": return Credentials;
                case "LaunchType": return LaunchType;
                case "TicketTag": return TicketTag;
                case "DeviceId": return DeviceId;
                case "SessionSharingKey": return SessionSharingKey;
                case "SessionContext": return SessionContext;
            }
            throw new ArgumentException();
        }
    }
}
