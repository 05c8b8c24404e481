using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionState
{
    /// <summary>
    /// One session of a session listing: its id and server type as attributes, the application it
    /// was started with, and the address that reconnects to it.
    /// </summary>
    [Serializable]
    public class SessionDto
    {
        [XmlAttribute(AttributeName = "id")]
        public string Id { get; set; }

        [XmlAttribute(AttributeName = "serverType")]
        public string ServerType { get; set; }

        [XmlElement(ElementName = "initialApp", Order = 1)]
        public string InitialApp { get; set; }

        [XmlElement(ElementName = "initialAppResourceId", Order = 2)]
        public string InitialAppResourceId { get; set; }

        [XmlIgnore]
        public bool InitialAppResourceIdSpecified { get { return InitialAppResourceId != null; } }

        [XmlElement(ElementName = "initialAppResourceAggregated", Order = 3)]
        public bool InitialAppResourceAggregated { get; set; }

        [XmlElement(ElementName = "publisherName", Order = 4)]
        public string PublisherName { get; set; }

        [XmlIgnore]
        public bool PublisherNameSpecified { get { return PublisherName != null; } }

        [XmlElement(ElementName = "launchIca", Order = 5)]
        public LaunchIcaDto LaunchIca { get; set; }
    }
}
