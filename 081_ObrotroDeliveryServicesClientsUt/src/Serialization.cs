using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServicesClients.Utilities
{
    public static class Serialization
    {
        /// <summary>
        /// A UTF8 encoder with no preamble (BOM).
        /// SDKs prior to version 3.8 did not overtly use this, this encoder was used by implicit
        /// by principle of the XmlDocument class and .ToString() method.
        /// This is a different sequence of bytes, which was being reported by NS as
        /// illegal. Do not change this value without consulting with the NS team.
        /// </summary>
        /// <remarks>
        /// To generate an XML document, using this encoder, (but the advantages of schema validation
        /// and data extraction, which are being discarded) an equivalent of:
        /// string data;
        /// new UTF8Encoding(false).GetString(new MemoryStream(Encoding.UTF8.GetBytes(serializer.SerializeToXml(data))));
        /// </remarks>
        static readonly UTF8Encoding UTF8EncodingWithoutBOM = new UTF8Encoding(false);

        /// <summary>
        /// data must not be null, because GetType is called on it. Flush must run before ToArray so
        /// buffered output is in the stream.
        /// </summary>
        public static string SerializeToXml(object data)
        {
            using (var memoryStream = new MemoryStream())
            {
                using (XmlTextWriter writer = new XmlTextWriter(memoryStream, UTF8EncodingWithoutBOM))
                {
                    var serializer = new XmlSerializer(data.GetType());
                    serializer.Serialize(writer, data);
                    writer.Flush();
                    // The writer used no BOM, so the returned string does not start with U+FEFF.
                    // The XML declaration still states utf-8.
                    return Encoding.UTF8.GetString(memoryStream.ToArray());
                }
            }
        }

        public static T DeserializeXml<T>(string xml, bool useNormalization = true)
        {
            using (var textReader = new StringReader(xml))
            {
                var serializer = new XmlSerializer(typeof(T));
                if (useNormalization)
                {
                    return (T)serializer.Deserialize(textReader);
                }
                else
                {
                    // With normalization off, line endings and attribute whitespace are kept as
                    // written, and only significant whitespace is returned. Setting XmlResolver to
                    // null stops external resources from being fetched.
                    return (T)serializer.Deserialize(new XmlTextReader(textReader) { Normalization = false, WhitespaceHandling = WhitespaceHandling.Significant, XmlResolver = null });
                }
            }
        }
    }
}
