namespace Obrotro.DeliveryServices.Security.Messages
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;
    using Diagnostics;

    /// <summary>
    /// Builds and reads request token responses of the shape T (the plain response or one of its extensions).
    /// </summary>
    public partial class RequestTokenResponseFactory<T> where T : RequestTokenResponse
    {
        /// <summary>
        /// Reads a response of the shape T from the stream; null when the XML can't be read as T or the
        /// response is not valid.
        /// </summary>
        public static T Read(Stream stream)
        {
            try
            {
                var xmlReader = new XmlTextReader(new StreamReader(stream, RequestTokenResponse.ContentEncoding))
                                    {
                                        WhitespaceHandling = WhitespaceHandling.None,
                                        ProhibitDtd = true
                                    };
                var result = new XmlSerializer(typeof(T)).Deserialize(xmlReader) as T;
                return result != null && result.IsValid ? result : null;
            }
            catch (InvalidOperationException ioe)
            {
                Trace.Tracer.WriteError("RequestTokenResponseFactory.Read() Serialization error: {0}", ioe);
                return null;
            }
        }
    }
}
