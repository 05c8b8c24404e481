using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Install.Exceptions;
using Obrotro.DeliveryServices.Framework.Properties;

namespace Obrotro.DeliveryServices.Framework.Install.Metadata
{
    /// <summary>
    /// System wide metadata document that provides information on features that is managed by Provisioning.
    /// </summary>
    [XmlRootAttribute(ElementName = ROOT_ELEMENT, Namespace = NAMESPACE)]
    public class FeatureMetadata
    {
        /// <summary>
        /// The default text encoding to be used.
        /// </summary>
        public static Encoding Encoding = System.Text.Encoding.UTF8;

        public const string NAMESPACE = "http://obrotro.com/delivery-services/1-0/feature/metadata";
        public const string ROOT_ELEMENT = "feature-metadata";
        public const string FEATURE_CLASS_ELEMENT = "featureClass";

        private static readonly XmlSerializer FeatureMetadataSerializer = new XmlSerializer(typeof(FeatureMetadata), NAMESPACE);

        [XmlElement(FEATURE_CLASS_ELEMENT, IsNullable = false)]
        public FeatureClass FeatureClass { get; set; }


        /// <summary>
        /// Reads the contents of the specified stream into a FeatureMetadata object.
        /// </summary>
        /// <param name="stream">The stream of data that represents a wing metadata object</param>
        /// <returns>A new instance of FeatureMetadata from the specified stream.</returns>
        public static FeatureMetadata Read(Stream stream)
        {
            try
            {
                // The resolver is null, so DTDs and external entities are never fetched, and
                // whitespace-only nodes are skipped before deserialization.
                XmlReader reader = new XmlTextReader(stream) { WhitespaceHandling = WhitespaceHandling.None, XmlResolver = null };

                // The "as" cast gives null if the root holds some other type, and that null is
                // returned without a check.
                FeatureMetadata featureMetadata = FeatureMetadataSerializer.Deserialize(reader) as FeatureMetadata;
                // Only a document that deserializes to an object but has no featureClass element
                // is rejected here.
                if (featureMetadata != null && featureMetadata.FeatureClass == null)
                {
                    // This plain Exception is caught below and wrapped with the SeeInnerException
                    // message.
                    throw new Exception(Resources.NoFeatureClassError);
                }

                return featureMetadata;
            }
            catch (InvalidOperationException ex)
            {
                throw new FeatureMetadataException(Resources.XmlReadError, ex);
            }
            catch (Exception ex)
            {
                throw new FeatureMetadataException(Resources.SeeInnerException, ex);
            }
        }

        /// <summary>
        /// Serializes and writes the contents of this object to the specified stream.
        /// </summary>
        /// <param name="stream">Stream to which to write the contents of this object.</param>
        public void Write(Stream stream)
        {
            try
            {
                // The writer is never flushed or closed, so whether all bytes reach the stream
                // depends on the caller.
                XmlWriter writer = new XmlTextWriter(stream, Encoding);
                FeatureMetadataSerializer.Serialize(writer, this);
            }
            catch (Exception ex)
            {
                throw new FeatureMetadataException(Resources.XmlWriteError, ex);
            }
        }
    }
}
