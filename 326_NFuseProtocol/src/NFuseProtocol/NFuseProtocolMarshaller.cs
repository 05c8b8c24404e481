/*
 * Supplies the fixed configuration for the NFuseProtocol XML marshaller: a DTD file name, a
 * document name and a table of 97 element names, each returned unchanged through an override of
 * the XmlMarshall base. The class keeps no per-instance state of its own. Both constructors only
 * choose which base constructor runs, so all marshalling behaviour comes from the base type
 * reading these three values. Several struct-valued fields declared with UM_CURRENT_ELEMENT_NAME
 * in the NFuseProtocol message classes, such as ID, MPSError, Details, HostId and Zone, appear in
 * the tag table with the same spelling.
 */
using System;
using com.obrotro.xml.rt;

namespace NFuseProtocol
{
    /// <summary>
    /// Sealed, so the DTD name, document name and tag table can only be changed by editing this
    /// class, not by deriving from it.
    /// </summary>
    public sealed class NFuseProtocolMarshaller: XmlMarshall
    {
        /// <summary>
        /// Bare file name with no directory, handed back by getDTDName; finding the file is left to
        /// whatever consumes the value.
        /// </summary>
        private static readonly String DTD = "NFuse.dtd";
        private static readonly String DocumentName = "NFuseProtocol";

        /// <summary>
        /// Element names in a fixed order, with the trailing comments giving each entry's
        /// zero-based index from 0 to 96. Inserting or removing an entry shifts the index of every
        /// later one, so the comments must be renumbered to stay accurate. Spellings must match
        /// element names exactly, for example HostId at 30 and not HostID.
        /// </summary>
        private static readonly String[] XmlTag = {
            "ResponseSubscriptionStatus",         // 0
            "MPSError",         // 1
            "Status",         // 2
            "RequestSubscriptionStatus",         // 3
            "Credentials",         // 4
            "Domain",         // 5
            "Password",         // 6
            "ID",         // 7
            "ResponseSubscriptionEvent",         // 8
            "RequestSubscriptionEvent",         // 9
            "ResponseAccountInfo",         // 10
            "AccountInfo",         // 11
            "RequestAccountInfo",         // 12
            "ResponseError",         // 13
            "ResponseUserInfo",         // 14
            "UserIdentityInfo",         // 15
            "RequestUserInfo",         // 16
            "ResponseValidateCredentials",         // 17
            "RequestValidateCredentials",         // 18
            "ResponseCapabilities",         // 19
            "CapabilityId",         // 20
            "RequestCapabilities",         // 21
            "ResponseDesktopAssignment",         // 22
            "RequestDesktopAssignment",         // 23
            "SessionContext",         // 24
            "SessionContextEntry",         // 25
            "ClientCookie",         // 26
            "ClientAddress",         // 27
            "Name",         // 28
            "SessionName",         // 29
            "HostId",         // 30
            "ResponseDisconnectUserSessions",         // 31
            "RequestDisconnectUserSessions",         // 32
            "AppDataSet",         // 33
            "AppData",         // 34
            "Zone",         // 35
            "Permissions",         // 36
            "DataType",         // 37
            "IconData",         // 38
            "Details",         // 39
            "VPrefer",         // 40
            "DesktopInfo",         // 41
            "IconInfo",         // 42
            "IconType",         // 43
            "FileType",         // 44
            "ContentSettings",         // 45
            "NamedValue",         // 46
            "AppInStartmenu",         // 47
            "AppOnDesktop",         // 48
            "Settings",         // 49
            "Encryption",         // 50
            "VideoType",         // 51
            "SoundType",         // 52
            "Scope",         // 53
            "Tickets",         // 54
            "Ticket",         // 55
            "ResponseLogoffUserSessions",         // 56
            "RequestLogoffUserSessions",         // 57
            "ResponseReconnectSessionData",         // 58
            "RequestReconnectSessionData",         // 59
            "ResponseTicket",         // 60
            "RequestTicket",         // 61
            "TicketType",         // 62
            "ResponseLaunchRef",         // 63
            "RequestLaunchRef",         // 64
            "ResponseAddress",         // 65
            "CGPAddress",         // 66
            "SSLRelayAddress",         // 67
            "UDPAddress",         // 68
            "HTML",         // 69
            "DTLS",         // 70
            "CGP",         // 71
            "ICA",         // 72
            "ServerAddress",         // 73
            "RequestAddress",         // 74
            "ClientZone",         // 75
            "AnonymousActions",         // 76
            "RemoteRequest",         // 77
            "RemoteCredentials",         // 78
            "RemoteEncryptedPassword",         // 79
            "RemoteDomain",         // 80
            "SessionSettings",         // 81
            "ResponseServerFarmData",         // 82
            "FarmZone",         // 83
            "ServerFarmData",         // 84
            "RequestServerFarmData",         // 85
            "ResponseServerData",         // 86
            "ServerData",         // 87
            "RequestServerData",         // 88
            "ResponseDiscSessionData",         // 89
            "RequestDiscSessionData",         // 90
            "ResponseAppData",         // 91
            "RequestAppData",         // 92
            "Group",         // 93
            "DesiredIconData",         // 94
            "ResponseProtocolInfo",         // 95
            "RequestProtocolInfo",         // 96
        };

        /// <summary>
        /// Forwards the major and minor version to the base constructor; this class stores neither
        /// value itself.
        /// </summary>
        public NFuseProtocolMarshaller(int sendVersionMajor, int sendVersionMinor)
            : base(sendVersionMajor, sendVersionMinor)
        {
        }

        /// <summary>
        /// Leaves any version handling to the base type's parameterless constructor.
        /// </summary>
        public NFuseProtocolMarshaller()
        {
        }

        public override String getDTDName()
        {
            return DTD;
        }
        
        public override String getDocumentName()
        {
            return DocumentName;
        }

        /// <summary>
        /// Returns the shared static array itself rather than a copy, so a caller that writes into
        /// it changes the tags seen by every marshaller instance.
        /// </summary>
        public override String[] getXmlTags()
        {
            return XmlTag;
        }
    }
}
