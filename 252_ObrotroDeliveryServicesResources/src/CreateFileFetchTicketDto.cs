/*
 * XML-serialisable flag with an address: Create is written as the element's text and Address as
 * its address attribute.
 */
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [System.Serializable]
    public class CreateFileFetchTicketDto
    {
        [XmlText]
        public bool Create { get; set; }

        [XmlAttribute("address")]
        public string Address { get; set; }
    }
}
