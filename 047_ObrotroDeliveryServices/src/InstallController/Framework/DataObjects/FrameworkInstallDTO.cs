/*
 * Reads and writes the framework install data as XML using XmlSerializer. The static Read method
 * builds a validated object from a stream, and the instance Write method serializes the current
 * object onto a caller-supplied stream. Both wrap any failure in FeaturesDTOException, so callers
 * only need to handle one exception type.
 */
namespace Obrotro.DeliveryServices.InstallController.Framework.DataObjects
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;
    using Obrotro.DeliveryServices.Framework.FileBased.DataObjects;
    using Obrotro.DeliveryServices.Framework.FileBased.Exceptions;
    using Obrotro.DeliveryServices.Framework.FileBased.Properties;
    
    /// <summary>
    /// Represents a implementation of <see cref="FrameworkMultiTenantDTO"/> for data read
    /// on controller initialization/upgrade.
    /// </summary>
    [XmlRoot(FrameworkDTO.RootElement, Namespace = FrameworkDTO.Namespace)]
    public class FrameworkInstallDTO : FrameworkMultiTenantDTO
    {
        /// <summary>
        /// Reads the framework data from a stream
        /// </summary>
        /// <param name="stream">The stream to read from</param>
        /// <returns>The data read from stream</returns>
        public static FrameworkInstallDTO Read(Stream stream)
        {
            try
            {
                XmlSerializer decoder = new XmlSerializer(typeof(FrameworkInstallDTO));
                // The reader wraps the caller's stream and is not disposed here, so closing the
                // stream stays the caller's job.
                XmlTextReader reader = new XmlTextReader(stream);
                reader.WhitespaceHandling = WhitespaceHandling.None;
                // With a null XmlResolver the reader does not fetch external resources referenced
                // by the document while parsing.
                reader.XmlResolver = null;

                FrameworkInstallDTO frameworkData = (FrameworkInstallDTO)decoder.Deserialize(reader);

                // If the cast yields null, validation is skipped and null is returned to the
                // caller.
                if (frameworkData != null)
                {
                    FrameworkMultiTenantDTOHelper.ValidateFeatures(frameworkData.FrameworkProperties, frameworkData.Tenants, frameworkData.Features.FeatureClasses, frameworkData.Features.FeatureInstances);
                }

                return frameworkData;
            }
            catch (InvalidOperationException ex)
            {
                // XmlSerializer reports malformed or unexpected XML as InvalidOperationException,
                // so that case gets the XML-specific message and must stay ahead of the general
                // catch.
                throw new FeaturesDTOException(Resources.FeatureDTOXmlReadError, ex);
            }
            catch (Exception ex)
            {
                // Any other failure, including one raised by feature validation, is wrapped with
                // the generic read message.
                throw new FeaturesDTOException(Resources.FeatureDTOReadError, ex);
            }
        }

        /// <summary>
        /// Writes the framework data to a stream
        /// </summary>
        /// <param name="stream">The stream to write to</param>
        public void Write(Stream stream)
        {
            try
            {
                XmlSerializer encoder = new XmlSerializer(typeof(FrameworkInstallDTO), Namespace);
                // Output uses the encoding from FrameworkDTO.Encoding with two-space indentation.
                XmlTextWriter writer = new XmlTextWriter(stream, FrameworkDTO.Encoding);
                writer.Formatting = Formatting.Indented;
                writer.Indentation = 2;

                encoder.Serialize(writer, this);
            }
            catch (Exception ex)
            {
                throw new FeaturesDTOException(Resources.FeatureDTOWriteError, ex);
            }
        }
    }
}
