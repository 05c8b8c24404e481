using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// Reads data objects from XML with the XmlSerializer (the counterpart of <see cref="XmlFormatter{T}"/>).
    /// </summary>
    public static class XmlParser<T>
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(T));

        /// <summary>
        /// The object read from the XML; the default for null or empty text, or text that cannot be parsed.
        /// </summary>
        public static T Parse(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return default(T);

            try
            {
                using (var reader = XmlReader.Create(new StringReader(xml)))
                {
                    return (T)Serializer.Deserialize(reader);
                }
            }
            catch (InvalidOperationException)
            {
                return default(T);
            }
            catch (XmlException)
            {
                return default(T);
            }
        }
    }
}
