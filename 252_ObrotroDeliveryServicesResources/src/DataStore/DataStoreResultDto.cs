using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.DataStore
{
    /// <summary>
    /// The reply of a data store operation (application/vnd.obrotro.datastoreresult+xml): the status
    /// as an attribute, and the entry's key, data, STA ticket and postback URL where set.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "datastoreresult", Namespace = Namespaces.DataStore)]
    public class DataStoreResultDto
    {
        [XmlAttribute(AttributeName = "status")]
        public DataStoreResultStatus Status { get; set; }

        [XmlElement(ElementName = "key", Order = 1)]
        public string Key { get; set; }

        [XmlIgnore]
        public bool KeySpecified { get { return Key != null; } }

        [XmlElement(ElementName = "data", Order = 2)]
        public string Data { get; set; }

        [XmlIgnore]
        public bool DataSpecified { get { return Data != null; } }

        [XmlElement(ElementName = "staticket", Order = 3)]
        public string StaTicket { get; set; }

        [XmlIgnore]
        public bool StaTicketSpecified { get { return StaTicket != null; } }

        [XmlElement(ElementName = "postbackurl", Order = 4)]
        public string PostbackUrl { get; set; }

        [XmlIgnore]
        public bool PostbackUrlSpecified { get { return PostbackUrl != null; } }
    }
}
