using System;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.Security.Messages
{
    using Obrotro.DeliveryServices.Security.Messages.Exceptions;
    using Diagnostics;
    using Properties;


    /// <summary>
    /// POCO class for a single request token choice.
    /// </summary>
    [Serializable]
    public class RequestTokenChoice
    {
        /// <summary>
        /// The XML element name of the protocol of a request token choice.
        /// </summary>
        public const string PROTOCOL_ELEMENT = "protocol";

        /// <summary>
        /// The XML element name of the location of a request token choice.
        /// </summary>
        public const string LOCATION_ELEMENT = "location";

        /// <summary>
        /// The protocol reference for the choice.
        /// </summary>
        [XmlElement(ElementName = PROTOCOL_ELEMENT, IsNullable = false)]
        public string Protocol
        {
            get { return protocol; }
            set 
            {
                // Null or empty throws, so a set Protocol is never empty. During Read an element
                // that is present but empty fails here, and XmlSerializer passes that failure on
                // wrapped in an InvalidOperationException.
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentNullException(RequestTokenChoice.PROTOCOL_ELEMENT, PROTOCOL_ELEMENT);

                protocol = value;
            }
        }
        /// <summary>
        /// Starts empty rather than null. When the protocol element is missing the setter never
        /// runs, and Read's empty check rejects the choice.
        /// </summary>
        private string protocol = string.Empty;

        /// <summary>
        /// The location of the Authentication Service that issues a token of this type.
        /// </summary>
        [XmlElement(ElementName = LOCATION_ELEMENT, IsNullable = false)]
        public string Location
        {
            get { return location; }
            set 
            {
                // Same rule as Protocol: a set Location is never empty.
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentNullException(PROTOCOL_ELEMENT, PROTOCOL_ELEMENT);

                location = value;
            }
        }
        /// <summary>
        /// Starts empty so that a missing location element is caught by Read's check.
        /// </summary>
        private string location = string.Empty;
    }

    /// <summary>
    /// A simple POCO class, for reading/writing XML
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = RootElementName, Namespace = Namespace)]
    public class RequestTokenChoices
    {
        /// <summary>
        /// The XML namespace for the Request Token Choices.
        /// </summary>
        public const string Namespace = "http://obrotro.com/delivery-services/1-0/auth/requesttokenchoices";

        /// <summary>
        /// The XML root element name for the Request Token Choices.
        /// </summary>
        public const string RootElementName = "requesttokenchoices";

        /// <summary>
        /// The XML element name for the top level choices container.
        /// </summary>
        public const string ChoicesElementName = "choices";

        /// <summary>
        /// The XML element name for a single choice.
        /// </summary>
        public const string ChoiceElementName = "choice";

        /// <summary>
        /// The content type of the request token choices.
        /// </summary>
        public const string ContentType = "application/vnd.obrotro.requesttokenchoices+xml";

        /// <summary>
        /// encoding used for writing
        /// </summary>
        static readonly System.Text.Encoding ContentEncoding = new System.Text.UTF8Encoding(false);


        /// <summary>
        /// The list of choices.
        /// </summary>
        [XmlArrayItem(ElementName=ChoiceElementName)]
        [XmlArray(ElementName=ChoicesElementName, IsNullable=true)]
        public System.Collections.Generic.List<RequestTokenChoice> Choices { get; set; }

        /// <summary>
        /// Read method builds the class from previously generated
        /// Request Token Choices.
        /// </summary>
        /// <param name="stream">The stream from which to read.</param>
        /// <returns>The built object.</returns>
        /// <exception cref="RequestTokenChoicesException">
        /// There was an error with the XML serialization of the object.
        /// </exception>
        public static RequestTokenChoices Read(System.IO.Stream stream)
        {
            try
            {
                // Built for each call, with the message namespace as the default, so root and
                // child elements must be in that namespace.
                System.Xml.Serialization.XmlSerializer serializer =
                    new System.Xml.Serialization.XmlSerializer(typeof(RequestTokenChoices), Namespace);

                System.IO.StreamReader reader = new System.IO.StreamReader(stream, ContentEncoding);
                // ProhibitDtd rejects any document that carries a DTD. Whitespace-only nodes are
                // dropped before deserialization.
                System.Xml.XmlTextReader xmlReader = new System.Xml.XmlTextReader(reader)
                                                        {
                                                            WhitespaceHandling = System.Xml.WhitespaceHandling.None,
                                                            ProhibitDtd = true
                                                        };

                RequestTokenChoices result = serializer.Deserialize(xmlReader) as RequestTokenChoices;
                // A document with no choices, or a nil or absent choices element, passes without
                // per-item checks. The caller gets a null or empty list.
                if (result != null && result.Choices != null && result.Choices.Count > 0)
                {
                    foreach (RequestTokenChoice choice in result.Choices)
                    {
                        // Catches choices whose elements were missing, since those fields stay at
                        // their empty initial value.
                        if (string.IsNullOrEmpty(choice.Protocol) || string.IsNullOrEmpty(choice.Location))
                        {
                            Trace.Tracer.WriteError("RequestTokenChoices.Read() Invalid choice; Protocol: {0} Location: {1}",
                                choice.Protocol ?? "<null>", choice.Location ?? "<null>");

                            throw new RequestTokenChoicesException(
                                string.Format(Resources.InvalidRequestTokenChoiceFormat,
                                    choice.Location ?? "<null>", choice.Protocol ?? "<null>"), null);
                        }
                    }
                }
                                        
                // Every returned choice has a non-empty protocol and a non-empty location.
                return result;
            }
            catch (System.InvalidOperationException ioe)
            {
                // Malformed XML, a root in the wrong namespace, and setter exceptions all arrive
                // here as InvalidOperationException.
                Trace.Tracer.WriteError("RequestTokenChoices.Read() Serialization error: {0}", ioe);
                throw new RequestTokenChoicesException(Resources.XmlReadError, ioe);
            }
        }

        /// <summary>
        /// The write method serializes this object to the request stream.
        /// </summary>
        /// <param name="stream">The stream to whcih to write.</param>
        public void Write(System.IO.Stream stream)
        {
            try
            {
                System.Xml.Serialization.XmlSerializerNamespaces namespaces = new System.Xml.Serialization.XmlSerializerNamespaces();
                // An empty prefix makes the namespace the default, so elements are written without
                // a prefix.
                namespaces.Add("", Namespace);

                System.Xml.Serialization.XmlSerializer serializer =
                    new System.Xml.Serialization.XmlSerializer(typeof(RequestTokenChoices), Namespace);

                // UTF8Encoding(false) writes no byte order mark. The writer is never closed, so
                // the caller's stream stays open.
                System.Xml.XmlTextWriter writer = new System.Xml.XmlTextWriter(stream, ContentEncoding);

                serializer.Serialize(writer, this, namespaces);
            }
            catch (System.Exception serror)
            {
                // Any failure, including a failed stream write, is rethrown as
                // RequestTokenChoicesException with the inner exception kept.
                Trace.Tracer.WriteError("RequestTokenChoices.Write() Serialization error: {0}", serror);
                throw new RequestTokenChoicesException(Resources.XmlReadError, serror);
            }
        }
    }
}
