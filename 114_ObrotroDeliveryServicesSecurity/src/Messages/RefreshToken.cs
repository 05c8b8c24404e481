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
    /// The refresh token message: hands a token back to its service for a new one.
    /// </summary>
    [XmlRoot(ElementName = RootElementName, Namespace = Namespace)]
    public class RefreshToken
    {
        public const string Namespace = "http://obrotro.com/delivery-services/1-0/auth/refreshtoken";

        public const string RootElementName = "refreshtoken";

        public const string LifetimeElementName = "reqlifetime";

        public const string TokenElementName = "token";

        public const string ContentType = "application/vnd.obrotro.refreshtoken+xml";

        static readonly System.Text.Encoding ContentEncoding = new System.Text.UTF8Encoding(false);

        /// <summary>
        /// The lifetime asked for the new token, as a TimeSpan string; empty keeps the default.
        /// </summary>
        [XmlElement(ElementName = LifetimeElementName)]
        public string RequestedLifetime { get; set; }

        /// <summary>
        /// The serialized token to refresh.
        /// </summary>
        [XmlElement(ElementName = TokenElementName)]
        public string Token { get; set; }

        /// <summary>
        /// A refresh needs a token and, when a lifetime is given, one that parses as a TimeSpan.
        /// </summary>
        [XmlIgnore]
        public bool IsValid
        {
            get
            {
                TimeSpan lifetime;
                return !string.IsNullOrEmpty(Token)
                    && (string.IsNullOrEmpty(RequestedLifetime) || TimeSpan.TryParse(RequestedLifetime, out lifetime));
            }
        }

        /// <summary>
        /// Reads a refresh token message from the stream.
        /// </summary>
        /// <exception cref="RefreshTokenException">The XML could not be read, or the message is not valid.</exception>
        public static RefreshToken Read(Stream stream)
        {
            RefreshToken result;
            try
            {
                var serializer = new XmlSerializer(typeof(RefreshToken), Namespace);
                var xmlReader = new XmlTextReader(new StreamReader(stream, ContentEncoding))
                                    {
                                        WhitespaceHandling = WhitespaceHandling.None,
                                        ProhibitDtd = true
                                    };
                result = serializer.Deserialize(xmlReader) as RefreshToken;
            }
            catch (InvalidOperationException ioe)
            {
                Trace.Tracer.WriteError("RefreshToken.Read() Serialization error: {0}", ioe);
                throw new RefreshTokenException(Resources.XmlReadError, ioe);
            }

            if (result == null || !result.IsValid)
            {
                Trace.Tracer.WriteError("RefreshToken.Read() Invalid refresh request");
                throw new RefreshTokenException(Resources.XmlReadError, null);
            }

            return result;
        }

        /// <summary>
        /// Writes this message as XML to the stream, which is left open.
        /// </summary>
        /// <exception cref="RefreshTokenException">The message is not valid.</exception>
        public void Write(Stream stream)
        {
            if (!IsValid)
            {
                throw new RefreshTokenException();
            }

            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add("", Namespace);
            var serializer = new XmlSerializer(typeof(RefreshToken), Namespace);
            var writer = new XmlTextWriter(stream, ContentEncoding);
            serializer.Serialize(writer, this, namespaces);
            writer.Flush();
        }
    }
}
