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
    /// The destroy token message: asks the token's service to revoke it.
    /// </summary>
    [XmlRoot(ElementName = RootElementName, Namespace = Namespace)]
    public class DestroyToken
    {
        public const string Namespace = "http://obrotro.com/delivery-services/1-0/auth/destroytoken";

        public const string RootElementName = "destroytoken";

        public const string TokenElementName = "token";

        public const string ContentType = "application/vnd.obrotro.destroytoken+xml";

        static readonly System.Text.Encoding ContentEncoding = new System.Text.UTF8Encoding(false);

        /// <summary>
        /// The serialized token to destroy.
        /// </summary>
        [XmlElement(ElementName = TokenElementName)]
        public string Token { get; set; }

        /// <summary>
        /// Reads a destroy token message from the stream.
        /// </summary>
        /// <exception cref="DestroyTokenException">The XML could not be read, or it holds no token.</exception>
        public static DestroyToken Read(Stream stream)
        {
            DestroyToken result;
            try
            {
                var serializer = new XmlSerializer(typeof(DestroyToken), Namespace);
                var xmlReader = new XmlTextReader(new StreamReader(stream, ContentEncoding))
                                    {
                                        WhitespaceHandling = WhitespaceHandling.None,
                                        ProhibitDtd = true
                                    };
                result = serializer.Deserialize(xmlReader) as DestroyToken;
            }
            catch (InvalidOperationException ioe)
            {
                Trace.Tracer.WriteError("DestroyToken.Read() Serialization error: {0}", ioe);
                throw new DestroyTokenException(Resources.XmlReadError, ioe);
            }

            if (result == null || string.IsNullOrEmpty(result.Token))
            {
                throw new DestroyTokenException(Resources.XmlReadError, null);
            }

            return result;
        }

        /// <summary>
        /// Writes this message as XML to the stream, which is left open.
        /// </summary>
        /// <exception cref="DestroyTokenException">The message holds no token.</exception>
        public void Write(Stream stream)
        {
            if (string.IsNullOrEmpty(Token))
            {
                throw new DestroyTokenException();
            }

            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add("", Namespace);
            var writer = new XmlTextWriter(stream, ContentEncoding);
            new XmlSerializer(typeof(DestroyToken), Namespace).Serialize(writer, this, namespaces);
            writer.Flush();
        }
    }
}
