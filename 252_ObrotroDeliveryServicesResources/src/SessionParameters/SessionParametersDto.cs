using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionParameters
{
    /// <summary>
    /// The body of a session listing, disconnect or logoff request
    /// (application/vnd.obrotro.sessionparams+xml): the client, which sessions to include, and the
    /// logon tickets of the sessions it launched. Unset values are not written.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "sessionparams", Namespace = Namespaces.SessionParameters)]
    public class SessionParametersDto : IClientParameters
    {
        [XmlElement(ElementName = "deviceId", Order = 1)]
        public string DeviceId { get; set; }

        [XmlIgnore]
        public bool DeviceIdSpecified { get { return DeviceId != null; } }

        [XmlElement(ElementName = "clientName", Order = 2)]
        public string ClientName { get; set; }

        [XmlIgnore]
        public bool ClientNameSpecified { get { return ClientName != null; } }

        [XmlElement(ElementName = "clientAddress", Order = 3)]
        public string ClientAddress { get; set; }

        [XmlIgnore]
        public bool ClientAddressSpecified { get { return ClientAddress != null; } }

        [XmlElement(ElementName = "includeActiveSessions", Order = 4)]
        public bool IncludeActiveSessions { get; set; }

        [XmlElement(ElementName = "appSessionsOnly", Order = 5)]
        public bool AppSessionsOnly { get; set; }

        [XmlArray(ElementName = "tickets", Order = 6)]
        [XmlArrayItem(ElementName = "ticket")]
        public List<string> Tickets { get; set; }

        [XmlIgnore]
        public bool TicketsSpecified { get { return Tickets != null && Tickets.Count > 0; } }
    }
}
