using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects.SessionState
{
    /// <summary>
    /// The reply of a session listing (application/vnd.obrotro.sessionstate+xml): how complete the
    /// enumeration was, as an attribute, and the sessions found.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "sessionstate", Namespace = Namespaces.SessionState)]
    public class SessionStateDto
    {
        [XmlAttribute(AttributeName = "enumeration")]
        public EnumerationResultTypeDto Enumeration { get; set; }

        [XmlElement(ElementName = "session")]
        public List<SessionDto> Sessions { get; set; }
    }
}
