/*
 * Root XML contract wrapping repeated endpoint elements in the endpoints namespace, which
 * EndpointDto also uses for its own root.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.Mvc.Contract
{
    [Serializable]
    [XmlRoot(ElementName = "endpoints", Namespace = EndpointsNamespace)]
    public class EndpointsDto : ICloneable
    {
        public const string EndpointsNamespace = "http://obrotro.com/deliveryservices/1-0/endpoints";

        [XmlElement(EndpointDto.RootElement)]
        public List<EndpointDto> Endpoints { get; set; }

        public object Clone()
        {
            // Only the list is new: the clone holds the same EndpointDto instances, so editing one
            // through the clone also changes the original.
            return new EndpointsDto
            {
                Endpoints = Endpoints != null ? new List<EndpointDto>(Endpoints) : null
            };
        }
    }
}
