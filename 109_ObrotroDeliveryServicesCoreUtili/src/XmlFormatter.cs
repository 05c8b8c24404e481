using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// Writes data objects as XML with the XmlSerializer.
    /// </summary>
    public static class XmlFormatter<T>
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(T));

        /// <summary>
        /// The object as indented XML without a declaration; null for null or when it cannot be serialized.
        /// </summary>
        public static string Format(T data)
        {
            return XmlFormatterUtilities.Format(Serializer, data);
        }

        /// <summary>
        /// Writes the object to a stream as UTF-8 XML.
        /// </summary>
        public static void Format(T data, Stream stream, XmlSerializerNamespaces namespaces)
        {
            var settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false), CloseOutput = false };
            using (var writer = XmlWriter.Create(stream, settings))
            {
                Serializer.Serialize(writer, data, namespaces);
            }
        }
    }

    public static class XmlFormatterUtilities
    {
        /// <summary>
        /// The object, serialized by its runtime type, as indented XML without a declaration;
        /// null for null or when it cannot be serialized.
        /// </summary>
        public static string Format(object data)
        {
            return data == null ? null : Format(new XmlSerializer(data.GetType()), data);
        }

        internal static string Format(XmlSerializer serializer, object data)
        {
            if (data == null)
                return null;

            var settings = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true };
            using (var text = new StringWriter())
            {
                try
                {
                    using (var writer = XmlWriter.Create(text, settings))
                    {
                        serializer.Serialize(writer, data);
                    }
                }
                catch (InvalidOperationException)
                {
                    return null;
                }
                return text.ToString();
            }
        }
    }
}
