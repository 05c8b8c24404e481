// The suite's CAS ticket response (Obrotro.DeliveryServices.Features.CloudStore.Contract, held by no part):
// the members 112's CasTicketController sets, in the XML form that 062's reader of the same message expects.
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.Features.CloudStore.Contract.Messages
{
    /// <summary>
    /// The response to a CAS ticket request, written as XML by the cloud store's ticket endpoint.
    /// </summary>
    [XmlRoot(ElementName = "ticketresponse", Namespace = Namespace)]
    public class RequestCasTicketResponse
    {
        /// <summary>The namespace of the serialised message.</summary>
        public const string Namespace = "http://obrotro.com/delivery-services/1-0/cloudstore/requestcasticketresponse";

        /// <summary>The content type of the CAS ticket response.</summary>
        public const string ContentType = "application/vnd.obrotro.requestcasticketresponse+xml";

        /// <summary>The ticket response status.</summary>
        public enum TicketStatus
        {
            /// <summary>A ticket was issued.</summary>
            [XmlEnum("success")] Ok,
            /// <summary>No ticket was issued.</summary>
            [XmlEnum("error")] Error
        }

        /// <summary>The ticket response status.</summary>
        [XmlAttribute(AttributeName = "status")]
        public TicketStatus Status { get; set; }

        /// <summary>The customer identifier.</summary>
        [XmlElement(ElementName = "customerId", IsNullable = false)]
        public string CustomerId { get; set; }

        /// <summary>The event hub token.</summary>
        [XmlElement(ElementName = "eventHubToken", IsNullable = false)]
        public string EventHubToken { get; set; }

        /// <summary>The ticket expiry (epoch timestamp).</summary>
        [XmlElement(ElementName = "expiry", IsNullable = false)]
        public long Expiry { get; set; }

        /// <summary>The event hub endpoint.</summary>
        [XmlElement(ElementName = "eventHubEndpoint", IsNullable = false)]
        public string EventHubEndpoint { get; set; }

        /// <summary>The error identifier, only when Status is Error.</summary>
        [XmlElement(ElementName = "errorId", IsNullable = false)]
        public string ErrorId { get; set; }

        /// <summary>The error message, only when Status is Error.</summary>
        [XmlElement(ElementName = "errorMessage", IsNullable = false)]
        public string ErrorMessage { get; set; }

        /// <summary>The error code returned from the CAS back end.</summary>
        [XmlElement(ElementName = "casErrorCode", IsNullable = false)]
        public string CasErrorCode { get; set; }
    }
}
