/*
 * XML contract for one delivery endpoint: an id attribute, then a url element before a
 * capabilities list, with Clone returning an independent copy.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.Mvc.Contract
{
    [Serializable]
    [XmlRoot(ElementName = RootElement, Namespace = EndpointsDto.EndpointsNamespace)]
    public class EndpointDto : ICloneable
    {
        public const string RootElement = "endpoint";

        [XmlAttribute("id")]
        public string Id { get; set; }

        [XmlElement("url", Order = 1)]
        public string Url { get; set; }

        [XmlArray("capabilities", Order = 2)]
        [XmlArrayItem("capability")]
        public List<string> Capabilities { get; set; }

        public object Clone()
        {
            // The capabilities list is copied into a new list, so changes to the clone's list
            // leave the original untouched; a null list stays null.
            return new EndpointDto
            {
                Id = Id,
                Url = Url,
                Capabilities = Capabilities != null ? new List<string>(Capabilities) : null
            };
        }
    }
}
