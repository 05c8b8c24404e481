using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionResult
{
    /// <summary>
    /// The reply of a disconnect or logoff request (application/vnd.obrotro.sessionresults+xml):
    /// the status as an attribute.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "sessionresult", Namespace = Namespaces.SessionResult)]
    public class SessionResultDto
    {
        [XmlAttribute(AttributeName = "status")]
        public SessionResultStatusDto Status { get; set; }
    }
}
