/*
 * Service description that XmlSerializer writes with an id attribute and three string lists. Each
 * list is a wrapper element with one child per entry, for example httpMethods containing
 * httpMethod items. All element and attribute names come from the internal constants.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;


namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    [Serializable]
    public class ServiceDto
    {
        internal const string ServiceElement = "service";
        internal const string IdAttribute = "id";
        internal const string HttpMethodElement = "httpMethod";
        internal const string HttpMethodsElement = "httpMethods";
        internal const string RequestContentTypeElement = "requestContentType";
        internal const string RequestContentTypesElement = "requestContentTypes";
        internal const string ResponseContentTypeElement = "responseContentType";
        internal const string ResponseContentTypesElement = "responseContentTypes";

        [XmlAttribute(IdAttribute)]
        public string Id { get; set; }

        /// <summary>
        /// A null list produces no wrapper element, while an empty list produces an empty wrapper;
        /// XmlArray names the wrapper and XmlArrayItem names each entry.
        /// </summary>
        [XmlArrayItem(ElementName = HttpMethodElement)]
        [XmlArray(ElementName = HttpMethodsElement)]
        public List<string> HttpMethods { get; set; }

        [XmlArrayItem(ElementName = RequestContentTypeElement)]
        [XmlArray(ElementName = RequestContentTypesElement)]
        public List<string> RequestContentTypes { get; set; }

        [XmlArrayItem(ElementName = ResponseContentTypeElement)]
        [XmlArray(ElementName = ResponseContentTypesElement)]
        public List<string> ResponseContentTypes { get; set; }
    }
}
