namespace Obrotro.DeliveryServices.Security.Messages
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;
    using Exceptions;
    using Properties;

    /// <summary>
    /// The destroy token response message: the service's acknowledgement that the token was revoked.
    /// </summary>
    [XmlRoot(ElementName = RootElementName, Namespace = Namespace)]
    public class DestroyTokenResponse
    {
        public const string Namespace = "http://obrotro.com/delivery-services/1-0/auth/destroytokenresponse";

        public const string RootElementName = "destroytokenresponse";

        public const string ContentType = "application/vnd.obrotro.destroytokenresponse+xml";

        /// <summary>
        /// Reads a destroy token response message from the stream.
        /// </summary>
        /// <exception cref="DestroyTokenResponseException">The XML is not a destroy token response.</exception>
        public static DestroyTokenResponse Read(Stream stream)
        {
            try
            {
                var xmlReader = new XmlTextReader(new StreamReader(stream, new System.Text.UTF8Encoding(false))) { ProhibitDtd = true };
                return (DestroyTokenResponse)new XmlSerializer(typeof(DestroyTokenResponse)).Deserialize(xmlReader);
            }
            catch (InvalidOperationException ioe)
            {
                throw new DestroyTokenResponseException(Resources.XmlReadError, ioe);
            }
        }
    }
}
