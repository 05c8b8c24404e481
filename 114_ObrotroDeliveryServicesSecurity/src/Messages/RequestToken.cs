namespace Obrotro.DeliveryServices.Security.Messages
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;
    using Diagnostics;
    using Exceptions;
    using Properties;

    /// <summary>
    /// The request token message: asks a token service for a token for a service, read from and
    /// written to XML in the same way as <see cref="RequestTokenChoices"/>.
    /// </summary>
    [XmlRoot(ElementName = RootElementName, Namespace = Namespace)]
    public class RequestToken
    {
        public const string Namespace = "http://obrotro.com/delivery-services/1-0/auth/requesttoken";

        public const string RootElementName = "requesttoken";

        public const string ForServiceElementName = "for-service";

        public const string ForServiceUrlElementName = "for-service-url";

        public const string LifetimeElementName = "reqlifetime";

        public const string TokenTemplateElementName = "token-template";

        public const string ContentType = "application/vnd.obrotro.requesttoken+xml";

        static readonly System.Text.Encoding ContentEncoding = new System.Text.UTF8Encoding(false);

        /// <summary>
        /// Id of the service the token is for; empty means the issuing service itself.
        /// </summary>
        [XmlElement(ElementName = ForServiceElementName)]
        public string ServiceId { get; set; }

        /// <summary>
        /// The URL of the service the token is for (its audience).
        /// </summary>
        [XmlElement(ElementName = ForServiceUrlElementName)]
        public string ServiceUrl { get; set; }

        /// <summary>
        /// The lifetime asked for, as a TimeSpan string; empty takes the relying party's default.
        /// </summary>
        [XmlElement(ElementName = LifetimeElementName)]
        public string RequestedLifetime { get; set; }

        /// <summary>
        /// The text the client wraps the token in for its request headers.
        /// </summary>
        [XmlElement(ElementName = TokenTemplateElementName)]
        public string RequestTokenTemplate { get; set; }

        /// <summary>
        /// A request needs an absolute service URL, a template (which may be empty) and, when a
        /// lifetime is given, one that parses as a TimeSpan.
        /// </summary>
        [XmlIgnore]
        public bool IsValid
        {
            get
            {
                Uri url;
                TimeSpan lifetime;
                return !string.IsNullOrEmpty(ServiceUrl) && Uri.TryCreate(ServiceUrl, UriKind.Absolute, out url)
                    && RequestTokenTemplate != null
                    && (string.IsNullOrEmpty(RequestedLifetime) || TimeSpan.TryParse(RequestedLifetime, out lifetime));
            }
        }

        /// <summary>
        /// Reads a request token from the stream.
        /// </summary>
        /// <exception cref="RequestTokenException">The XML could not be read, or the request is not valid.</exception>
        public static RequestToken Read(Stream stream)
        {
            RequestToken result;
            try
            {
                var serializer = new XmlSerializer(typeof(RequestToken), Namespace);
                var xmlReader = new XmlTextReader(new StreamReader(stream, ContentEncoding))
                                    {
                                        WhitespaceHandling = WhitespaceHandling.None,
                                        ProhibitDtd = true
                                    };
                result = serializer.Deserialize(xmlReader) as RequestToken;
            }
            catch (InvalidOperationException ioe)
            {
                Trace.Tracer.WriteError("RequestToken.Read() Serialization error: {0}", ioe);
                throw new RequestTokenException(Resources.XmlReadError, ioe);
            }

            if (result == null || !result.IsValid)
            {
                Trace.Tracer.WriteError("RequestToken.Read() Invalid request; Service: {0} Url: {1} Lifetime: {2}",
                    result == null ? "<null>" : result.ServiceId, result == null ? "<null>" : result.ServiceUrl, result == null ? "<null>" : result.RequestedLifetime);
                throw new RequestTokenException(Resources.XmlReadError, null);
            }

            return result;
        }

        /// <summary>
        /// Writes this request as XML to the stream, which is left open.
        /// </summary>
        /// <exception cref="RequestTokenException">The request is not valid.</exception>
        public void Write(Stream stream)
        {
            if (!IsValid)
            {
                throw new RequestTokenException();
            }

            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add("", Namespace);
            var serializer = new XmlSerializer(typeof(RequestToken), Namespace);
            var writer = new XmlTextWriter(stream, ContentEncoding);
            serializer.Serialize(writer, this, namespaces);
            writer.Flush();
        }
    }
}
