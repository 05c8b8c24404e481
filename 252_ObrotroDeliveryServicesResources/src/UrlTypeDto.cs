/*
 * Base for DTOs that carry only a url element, which is always qualified with the resources 2-0
 * namespace whatever the enclosing element's namespace.
 */
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    public abstract class UrlTypeDto
    {
        [XmlElement("url", Namespace = "http://obrotro.com/delivery-services/2-0/resources")]
        public string Url { get; set; }

        public string GetUrl()
        {
            return Url;
        }
    }
}
