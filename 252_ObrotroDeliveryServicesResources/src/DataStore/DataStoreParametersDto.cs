using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.DataStore
{
    /// <summary>
    /// The body of a data store create, retrieve or update request
    /// (application/vnd.obrotro.datastoreparams+xml). Unset values are not written.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "datastoreparams", Namespace = Namespaces.DataStore)]
    public class DataStoreParametersDto
    {
        [XmlElement(ElementName = "key", Order = 1)]
        public string Key { get; set; }

        [XmlIgnore]
        public bool KeySpecified { get { return Key != null; } }

        [XmlElement(ElementName = "data", Order = 2)]
        public string Data { get; set; }

        [XmlIgnore]
        public bool DataSpecified { get { return Data != null; } }
    }
}
