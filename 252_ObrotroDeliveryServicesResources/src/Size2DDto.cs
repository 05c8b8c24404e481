/*
 * A width and height pair serialized as width and then height child elements in that fixed order;
 * being non-nullable ints, both default to 0 and are always written.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [Serializable]
    public class Size2DDto
    {
        [XmlElement("width", Order = 1)]
        public int Width { get; set; }

        [XmlElement("height", Order = 2)]
        public int Height { get; set; }
    }
}
