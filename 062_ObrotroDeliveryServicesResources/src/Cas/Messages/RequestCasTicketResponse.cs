using Obrotro.DeliveryServices.ResourcesCommon.Wing.Cas.Messages.Exceptions;
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using CasProperties = Obrotro.DeliveryServices.ResourcesCommon.Wing.Cas.Properties;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.Cas.Messages
{
    /// <summary>
    /// Element and attribute names below are wire format; renaming a constant changes the XML that
    /// is read and written.
    /// </summary>
    [XmlRoot(ElementName = RootElementName, Namespace = Namespace)]
    public class RequestCasTicketResponse
    {
        /// <summary>
        /// The encoding used by the service
        /// </summary>
        public static Encoding ContentEncoding = new UTF8Encoding(false);

        #region Properties

        /// <summary>
        /// The ticket response status
        /// </summary>
        [XmlAttribute(AttributeName = StatusAttributeName)]
        public TicketStatus Status { get; set; }

        /// <summary>
        /// The customer identifier
        /// </summary>
        [XmlElement(ElementName = CustomerIdElementName, IsNullable = false)]
        public string CustomerId { get; set; }

        /// <summary>
        /// The event hub token to be used by the subsequent requests from virtual app for CAS authentication.
        /// <remarks> This will be a token for the Store that owns/generates this ticket as the audience.</remarks>
        /// </summary>
        [XmlElement(ElementName = EventHubTokenElementName, IsNullable = false)]
        public string EventHubToken { get; set; }

        /// <summary>
        /// The Ticket Expiry time that can be used by services to figure out the cache timing. Epoch timestamp is expected.
        /// </summary>
        [XmlElement(ElementName = ExpiryElementName, IsNullable = false)]
        public long Expiry { get; set; }

        /// <summary>
        /// The event hub endpoint associated with the ticket
        /// </summary>
        [XmlElement(ElementName = EventHubEndpointElementName, IsNullable = false)]
        public string EventHubEndpoint { get; set; }

        /// <summary>
        /// The DS auth value associated with the ticket
        /// </summary>
        [XmlElement(ElementName = DSAuthElementName, IsNullable = false)]
        public string DSAuth { get; set; }

        /// <summary>
        /// The error identifier. Should only be present if the Status is error
        /// </summary>
        [XmlElement(ElementName = ErrorIdElementName, IsNullable = false)]
        public string ErrorId { get; set; }

        /// <summary>
        /// The error message. Should only be present if the Status is error
        /// </summary>
        [XmlElement(ElementName = ErrorMessageElementName, IsNullable = false)]
        public string ErrorMessage { get; set; }

        /// <summary>
        /// The error code returned from the CAS backend
        /// </summary>
        [XmlElement(ElementName = CasErrorCodeName, IsNullable = false)]
        public string CasErrorCode { get; set; }
        #endregion Properties

        #region Constants

        /// <summary>
        /// The namespace used for the serialisation version of the response message
        /// </summary>
        public const string Namespace = "http://obrotro.com/delivery-services/1-0/cloudstore/requestcasticketresponse";

        /// <summary>
        /// The root element name
        /// </summary>
        public const string RootElementName = "ticketresponse";

        /// <summary>
        /// The status attribute name
        /// </summary>
        public const string StatusAttributeName = "status";

        /// <summary>
        /// The customer identifier element name
        /// </summary>
        public const string CustomerIdElementName = "customerId";

        /// <summary>
        /// The event hub token element name
        /// </summary>
        public const string EventHubTokenElementName = "eventHubToken";

        /// <summary>
        /// The expiry element name
        /// </summary>
        public const string ExpiryElementName = "expiry";

        /// <summary>
        /// The event hub endpoint element name
        /// </summary>
        public const string EventHubEndpointElementName = "eventHubEndpoint";

        /// <summary>
        /// The DS Auth element name
        /// </summary>
        public const string DSAuthElementName = "dsAuth";

        /// <summary>
        /// The error identifier element name
        /// </summary>
        public const string ErrorIdElementName = "errorId";

        /// <summary>
        /// The error message element name
        /// </summary>
        public const string ErrorMessageElementName = "errorMessage";

        /// <summary>
        /// The CAS specific error code identifier element name
        /// </summary>
        public const string CasErrorCodeName = "casErrorCode";

        /// <summary>
        /// The content type of the CAS ticket response
        /// </summary>
        public const string ContentType = "application/vnd.obrotro.requestcasticketresponse+xml";

        /// <summary>
        /// The error code returned when the athena subject claim is not available
        /// </summary>
        public const string ErrorIdNoAthenaSubjectClaim = "STF_NO_ATHENA_SUBJECT_CLAIM";
        /// <summary>
        /// The error code returned when the cloud customer is not available
        /// </summary>
        public const string ErrorIdNoCloudCustomer = "STF_NO_CLOUD_CUSTOMER";
        /// <summary>
        /// The error code returned when the oidc token is not available
        /// </summary>
        public const string ErrorIdNoOidcToken = "STF_NO_OIDC_TOKEN";
        /// <summary>
        /// Failed while making a CAS call.
        /// </summary>
        public const string ErrorCasCallFailed = "STF_CAS_BACKEND_FAILURE";

        #endregion Constants

        #region Enumerations

        /// <summary>
        /// The ticket response status
        /// </summary>
        public enum TicketStatus
        {
            /// <summary>
            /// Lower-case members because XmlSerializer writes enum names as they are, so
            /// status="success" must match this exact text.
            /// </summary>
            success,
            error
        }

        #endregion Enumerations

        #region Public

        /// <summary>
        /// Reads the ticket response from a stream
        /// </summary>
        /// <param name="stream">The stream</param>
        /// <returns>The ticket response read from the stream</returns>
        /// <exception cref="RequestCasTicketResponseException">If the stream does not contain a valid response</exception>
        public static RequestCasTicketResponse Read(Stream stream)
        {
            try
            {
                // DTDs are prohibited, so a document with a DOCTYPE fails and is reported as
                // RequestCasTicketResponseException.
                using (var textReader = new XmlTextReader(stream) { WhitespaceHandling = WhitespaceHandling.None, DtdProcessing = DtdProcessing.Prohibit })
                {
                    // The default namespace must match Namespace or the root element will not be
                    // recognised.
                    var serializer = new XmlSerializer(typeof(RequestCasTicketResponse), Namespace);
                    if (!(serializer.Deserialize(textReader) is RequestCasTicketResponse responseMessage))
                    {
                        throw new RequestCasTicketResponseException();
                    }

                    return responseMessage;
                }
            }
            catch (InvalidOperationException ex)
            {
                // XmlSerializer wraps parse failures in InvalidOperationException; only those are
                // converted here, and other exceptions pass through unchanged.
                throw new RequestCasTicketResponseException(CasProperties.Resources.XmlReadError, ex);
            }
        }

        /// <summary>
        /// Writes the ticket response to a stream
        /// </summary>
        /// <param name="stream">The output stream</param>
        public void Write(Stream stream)
        {
            var namespaces = new XmlSerializerNamespaces();
            // Maps Namespace to the empty prefix so the output uses a default xmlns with no
            // prefix.
            namespaces.Add(string.Empty, Namespace);

            var serializer = new XmlSerializer(typeof(RequestCasTicketResponse));

            // Disposing the writer also closes the stream that was passed in.
            using (var textWriter = new XmlTextWriter(stream, ContentEncoding))
            {
                serializer.Serialize(textWriter, this, namespaces);
            }
        }
        #endregion Public
    }
}
