// Message types of the NFuse protocol that the marshaller's tag list and the callers name and that no
// file held; written from their callers (fields, element kinds) in the form of the other T-classes.
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
    /// <summary>
    /// Application list request: scope, server and client types, client identity, credentials and the
    /// details, names and icons wanted.
    /// </summary>
    public sealed class TRequestAppData : BaseXmlMessage, XmlMessage
    {
        private static readonly FieldDescriptor[] fields =
        {
            new FieldDescriptor("Scope", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("DesiredDetails", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ServerType", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ClientType", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("Credentials", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("ClientName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ClientAddress", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("AppName", FieldType.UM_ARRAY_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("DesiredIconData", FieldType.UM_ARRAY_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("CRC", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("SessionContext", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME)
        };
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public TScope Scope;
        public string[] DesiredDetails;
        public string[] ServerType;
        public string[] ClientType;
        public TCredentials Credentials;
        public string ClientName;
        public TClientAddress ClientAddress;
        public string[] AppName;
        public TDesiredIconData[] DesiredIconData;
        public string CRC;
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

        /// <summary>
        /// The array fields grow by one for each element read.
        /// </summary>
        public bool setField(string fieldName, object value)
        {
            switch (fieldName)
            {
                case "Scope": Scope = (TScope)value; return true;
                case "DesiredDetails": ExtendArray(ref DesiredDetails, (string)value); return true;
                case "ServerType": ExtendArray(ref ServerType, (string)value); return true;
                case "ClientType": ExtendArray(ref ClientType, (string)value); return true;
                case "Credentials": Credentials = (TCredentials)value; return true;
                case "ClientName": ClientName = (string)value; return true;
                case "ClientAddress": ClientAddress = (TClientAddress)value; return true;
                case "AppName": ExtendArray(ref AppName, (string)value); return true;
                case "DesiredIconData": ExtendArray(ref DesiredIconData, (TDesiredIconData)value); return true;
                case "CRC": CRC = (string)value; return true;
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
                case "Scope": return Scope;
                case "DesiredDetails": return DesiredDetails;
                case "ServerType": return ServerType;
                case "ClientType": return ClientType;
                case "Credentials": return Credentials;
                case "ClientName": return ClientName;
                case "ClientAddress": return ClientAddress;
                case "AppName": return AppName;
                case "DesiredIconData": return DesiredIconData;
                case "CRC": return CRC;
                case "SessionContext": return SessionContext;
            }
            throw new ArgumentException();
        }
    }

    /// <summary>
    /// Capabilities request; it carries no fields.
    /// </summary>
    public sealed class TRequestCapabilities : BaseXmlMessage, XmlMessage
    {
        private static readonly FieldDescriptor[] fields = new FieldDescriptor[0];
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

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
            throw new ArgumentException();
        }
    }

    /// <summary>
    /// An application's launch settings in an AppData's Details: folder, window, colour, sound,
    /// encryption, desktop and start menu placement, and the streaming (RADE) options.
    /// </summary>
    public sealed class TSettings : BaseXmlMessage, XmlMessage
    {
        private static readonly FieldDescriptor[] fields =
        {
            new FieldDescriptor("appisdisabled", FieldType.UM_BOOL, XmlType.UM_ATTRIBUTE),
            new FieldDescriptor("appisdesktop", FieldType.UM_BOOL, XmlType.UM_ATTRIBUTE),
            new FieldDescriptor("Folder", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("Description", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("WinType", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("WinScale", FieldType.UM_INT, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("WinWidth", FieldType.UM_INT, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("WinHeight", FieldType.UM_INT, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("WinColor", FieldType.UM_INT, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("SoundType", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("VideoType", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("Encryption", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("AppOnDesktop", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("AppInStartmenu", FieldType.UM_STRUCT, XmlType.UM_CURRENT_ELEMENT_NAME),
            new FieldDescriptor("PublisherName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("SSLEnabled", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("RemoteAccessEnabled", FieldType.UM_BOOL, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("RadeInitialApp", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("RadeExtraCmdLine", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("RadeRunSaferLevel", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("HasClientHostedApps", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("UseRTWIMode", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("UseConnectionBar", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
        };
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public bool appisdisabled;
        public bool appisdesktop;
        public string Folder;
        public string Description;
        public string WinType;
        public int WinScale;
        public int WinWidth;
        public int WinHeight;
        public int WinColor;
        public TSoundType SoundType;
        public TVideoType VideoType;
        public TEncryption Encryption;
        public TAppOnDesktop AppOnDesktop;
        public TAppInStartmenu AppInStartmenu;
        public string PublisherName;
        public string SSLEnabled;
        public bool RemoteAccessEnabled;
        public string RadeInitialApp;
        public string RadeExtraCmdLine;
        public string RadeRunSaferLevel;
        public string HasClientHostedApps;
        public string UseRTWIMode;
        public string UseConnectionBar;

        public FieldDescriptor[] Fields => fields;

        public Dictionary<string, FieldDescriptor> FieldLookup => fieldLookup;

        public bool setField(string fieldName, bool value)
        {
            switch (fieldName)
            {
                case "appisdisabled": appisdisabled = value; return true;
                case "appisdesktop": appisdesktop = value; return true;
                case "RemoteAccessEnabled": RemoteAccessEnabled = value; return true;
            }
            return false;
        }

        public bool setField(string fieldName, int value)
        {
            switch (fieldName)
            {
                case "WinScale": WinScale = value; return true;
                case "WinWidth": WinWidth = value; return true;
                case "WinHeight": WinHeight = value; return true;
                case "WinColor": WinColor = value; return true;
            }
            return false;
        }

        public bool setField(string fieldName, object value)
        {
            switch (fieldName)
            {
                case "Folder": Folder = (string)value; return true;
                case "Description": Description = (string)value; return true;
                case "WinType": WinType = (string)value; return true;
                case "SoundType": SoundType = (TSoundType)value; return true;
                case "VideoType": VideoType = (TVideoType)value; return true;
                case "Encryption": Encryption = (TEncryption)value; return true;
                case "AppOnDesktop": AppOnDesktop = (TAppOnDesktop)value; return true;
                case "AppInStartmenu": AppInStartmenu = (TAppInStartmenu)value; return true;
                case "PublisherName": PublisherName = (string)value; return true;
                case "SSLEnabled": SSLEnabled = (string)value; return true;
                case "RadeInitialApp": RadeInitialApp = (string)value; return true;
                case "RadeExtraCmdLine": RadeExtraCmdLine = (string)value; return true;
                case "RadeRunSaferLevel": RadeRunSaferLevel = (string)value; return true;
                case "HasClientHostedApps": HasClientHostedApps = (string)value; return true;
                case "UseRTWIMode": UseRTWIMode = (string)value; return true;
                case "UseConnectionBar": UseConnectionBar = (string)value; return true;
            }
            return false;
        }

        public bool getBooleanField(string fieldName)
        {
            switch (fieldName)
            {
                case "appisdisabled": return appisdisabled;
                case "appisdesktop": return appisdesktop;
                case "RemoteAccessEnabled": return RemoteAccessEnabled;
            }
            throw new ArgumentException();
        }

        public int getIntField(string fieldName)
        {
            switch (fieldName)
            {
                case "WinScale": return WinScale;
                case "WinWidth": return WinWidth;
                case "WinHeight": return WinHeight;
                case "WinColor": return WinColor;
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
                case "Folder": return Folder;
                case "Description": return Description;
                case "WinType": return WinType;
                case "SoundType": return SoundType;
                case "VideoType": return VideoType;
                case "Encryption": return Encryption;
                case "AppOnDesktop": return AppOnDesktop;
                case "AppInStartmenu": return AppInStartmenu;
                case "PublisherName": return PublisherName;
                case "SSLEnabled": return SSLEnabled;
                case "RadeInitialApp": return RadeInitialApp;
                case "RadeExtraCmdLine": return RadeExtraCmdLine;
                case "RadeRunSaferLevel": return RadeRunSaferLevel;
                case "HasClientHostedApps": return HasClientHostedApps;
                case "UseRTWIMode": return UseRTWIMode;
                case "UseConnectionBar": return UseConnectionBar;
            }
            throw new ArgumentException();
        }
    }

    /// <summary>
    /// Session settings an address request overrides for a launch; each value is the text the
    /// broker reads, left out when null.
    /// </summary>
    public sealed class TSessionSettings : BaseXmlMessage, XmlMessage
    {
        private static readonly FieldDescriptor[] fields =
        {
            new FieldDescriptor("DomainName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("UserName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("FarmName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ColorDepth", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("EncryptionLevel", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("AudioQuality", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("DisplaySize", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("SpecialFolderRedirection", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("VirtualCOMPortEmulation", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("COMPortMapping", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ClientPrinterPortMapping", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("ClientPrinterSpooling", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("TWIDisableSessionSharing", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("EnableSessionSharing", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
        };
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public string DomainName;
        public string UserName;
        public string FarmName;
        public string ColorDepth;
        public string EncryptionLevel;
        public string AudioQuality;
        public string DisplaySize;
        public string SpecialFolderRedirection;
        public string VirtualCOMPortEmulation;
        public string COMPortMapping;
        public string ClientPrinterPortMapping;
        public string ClientPrinterSpooling;
        public string TWIDisableSessionSharing;
        public string EnableSessionSharing;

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
                case "DomainName": DomainName = (string)value; return true;
                case "UserName": UserName = (string)value; return true;
                case "FarmName": FarmName = (string)value; return true;
                case "ColorDepth": ColorDepth = (string)value; return true;
                case "EncryptionLevel": EncryptionLevel = (string)value; return true;
                case "AudioQuality": AudioQuality = (string)value; return true;
                case "DisplaySize": DisplaySize = (string)value; return true;
                case "SpecialFolderRedirection": SpecialFolderRedirection = (string)value; return true;
                case "VirtualCOMPortEmulation": VirtualCOMPortEmulation = (string)value; return true;
                case "COMPortMapping": COMPortMapping = (string)value; return true;
                case "ClientPrinterPortMapping": ClientPrinterPortMapping = (string)value; return true;
                case "ClientPrinterSpooling": ClientPrinterSpooling = (string)value; return true;
                case "TWIDisableSessionSharing": TWIDisableSessionSharing = (string)value; return true;
                case "EnableSessionSharing": EnableSessionSharing = (string)value; return true;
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
                case "DomainName": return DomainName;
                case "UserName": return UserName;
                case "FarmName": return FarmName;
                case "ColorDepth": return ColorDepth;
                case "EncryptionLevel": return EncryptionLevel;
                case "AudioQuality": return AudioQuality;
                case "DisplaySize": return DisplaySize;
                case "SpecialFolderRedirection": return SpecialFolderRedirection;
                case "VirtualCOMPortEmulation": return VirtualCOMPortEmulation;
                case "COMPortMapping": return COMPortMapping;
                case "ClientPrinterPortMapping": return ClientPrinterPortMapping;
                case "ClientPrinterSpooling": return ClientPrinterSpooling;
                case "TWIDisableSessionSharing": return TWIDisableSessionSharing;
                case "EnableSessionSharing": return EnableSessionSharing;
            }
            throw new ArgumentException();
        }
    }

    /// <summary>
    /// A subscription status entry of a subscription status response.
    /// </summary>
    public sealed class TStatus : BaseXmlMessage, XmlMessage
    {
        private static readonly FieldDescriptor[] fields =
        {
            new FieldDescriptor("InName", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("SubscriptionStatus", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE),
            new FieldDescriptor("SubscriptionStatusMessage", FieldType.UM_STRING, XmlType.UM_TEXT_VALUE)
        };
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public string InName;
        public string SubscriptionStatus;
        public string SubscriptionStatusMessage;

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
                case "InName": InName = (string)value; return true;
                case "SubscriptionStatus": SubscriptionStatus = (string)value; return true;
                case "SubscriptionStatusMessage": SubscriptionStatusMessage = (string)value; return true;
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
                case "InName": return InName;
                case "SubscriptionStatus": return SubscriptionStatus;
                case "SubscriptionStatusMessage": return SubscriptionStatusMessage;
            }
            throw new ArgumentException();
        }
    }

    /// <summary>
    /// A ticket of a Tickets list: the tag attribute, with the ticket as the element's text.
    /// </summary>
    public sealed class TTicket : BaseXmlMessage, XmlMessage
    {
        private static readonly FieldDescriptor[] fields =
        {
            new FieldDescriptor("tag", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
            new FieldDescriptor("Ticket", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
        };
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public string tag;
        public string Ticket;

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
                case "tag": tag = (string)value; return true;
                case "Ticket": Ticket = (string)value; return true;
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
                case "tag": return tag;
                case "Ticket": return Ticket;
            }
            throw new ArgumentException();
        }
    }

    /// <summary>
    /// The SSL relay address of an address response: the addresstype attribute, with the address as
    /// the element's text.
    /// </summary>
    public sealed class TSSLRelayAddress : BaseXmlMessage, XmlMessage
    {
        private static readonly FieldDescriptor[] fields =
        {
            new FieldDescriptor("addresstype", FieldType.UM_STRING, XmlType.UM_ATTRIBUTE),
            new FieldDescriptor("SSLRelayAddress", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
        };
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public string addresstype;
        public string SSLRelayAddress;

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
                case "addresstype": addresstype = (string)value; return true;
                case "SSLRelayAddress": SSLRelayAddress = (string)value; return true;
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
                case "addresstype": return addresstype;
                case "SSLRelayAddress": return SSLRelayAddress;
            }
            throw new ArgumentException();
        }
    }

    /// <summary>
    /// The sound quality of an application's settings: the minimum attribute, with the quality as the
    /// element's text.
    /// </summary>
    public sealed class TSoundType : BaseXmlMessage, XmlMessage
    {
        private static readonly FieldDescriptor[] fields =
        {
            new FieldDescriptor("minimum", FieldType.UM_BOOL, XmlType.UM_ATTRIBUTE),
            new FieldDescriptor("SoundType", FieldType.UM_STRING, XmlType.UM_CURRENT_ELEMENT_VALUE)
        };
        private static readonly Dictionary<string, FieldDescriptor> fieldLookup = fields.ToDictionary(field => field.XmlTag);

        public bool minimum;
        public string SoundType;

        public FieldDescriptor[] Fields => fields;

        public Dictionary<string, FieldDescriptor> FieldLookup => fieldLookup;

        public bool setField(string fieldName, bool value)
        {
            if ("minimum".Equals(fieldName))
            {
                minimum = value;
                return true;
            }
            return false;
        }

        public bool setField(string fieldName, int value)
        {
            return false;
        }

        public bool setField(string fieldName, object value)
        {
            if ("SoundType".Equals(fieldName))
            {
                SoundType = (string)value;
                return true;
            }
            return false;
        }

        public bool getBooleanField(string fieldName)
        {
            if ("minimum".Equals(fieldName))
            {
                return minimum;
            }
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
            if ("SoundType".Equals(fieldName))
            {
                return SoundType;
            }
            throw new ArgumentException();
        }
    }
}
