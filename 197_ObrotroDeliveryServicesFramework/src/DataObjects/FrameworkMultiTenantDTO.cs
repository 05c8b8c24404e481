/*
 * Extends the framework file with a tenants list in the separate 2-3 namespace, under the same
 * root element as FrameworkDTO. Read and Write hide the base versions and use a serializer built
 * for this type. Read validates through FrameworkMultiTenantDTOHelper, passing the tenants along
 * with the properties, feature classes and feature instances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.Framework.FileBased.Exceptions;
using Obrotro.DeliveryServices.Framework.FileBased.Properties;
using Obrotro.DeliveryServices.Framework.Tenant;

namespace Obrotro.DeliveryServices.Framework.FileBased.DataObjects
{
    [XmlRoot(FrameworkDTO.RootElement, Namespace = FrameworkDTO.Namespace)]
    public class FrameworkMultiTenantDTO : FrameworkDTO
    {
        /// <summary>
        /// framework file multi tenant namespace name
        /// </summary>
        public const string MultiTenantNamespace = "http://obrotro.com/delivery-services/2-3/framework/";
        public const string TenantsElement = "tenants";
        public const string TenantElement = "tenant";

        /// <summary>
        /// Hides the base FrameworkSerializer. This one is bound to the derived type, so the
        /// tenants element is read and written.
        /// </summary>
        private static readonly XmlSerializer FrameworkSerializer = new XmlSerializer(typeof(FrameworkMultiTenantDTO), Namespace);

        /// <summary>
        /// Tenants
        /// </summary>
        [XmlArrayItem(ElementName = TenantElement, Namespace = MultiTenantNamespace)]
        [XmlArray(ElementName = FrameworkMultiTenantDTO.TenantsElement, Namespace = MultiTenantNamespace, IsNullable = true)]
        public List<FrameworkTenant> Tenants { get; set; }

        /// <summary>
        /// Read and Write are declared with new, not override, so the version that runs depends on
        /// the static type: Write called through a FrameworkDTO reference runs the base version.
        /// </summary>
        public static new FrameworkMultiTenantDTO Read(Stream stream)
        {
            try
            {
                var xmlReader =
                    new XmlTextReader(stream)
                    {
                        WhitespaceHandling = WhitespaceHandling.None,
                        XmlResolver = null
                    };

                var frameworkDTO = FrameworkSerializer.Deserialize(xmlReader) as FrameworkMultiTenantDTO;
                if (frameworkDTO != null)
                {
                    FrameworkMultiTenantDTOHelper.ValidateFeatures(
                        frameworkDTO.FrameworkProperties,
                        frameworkDTO.Tenants,
                        frameworkDTO.Features.FeatureClasses,
                        frameworkDTO.Features.FeatureInstances);
                }
                return frameworkDTO;
            }
            catch (InvalidOperationException ex)
            {
                // As in the base Read, serializer failures are rethrown with the XML-read message,
                // and the original is kept as the inner exception.
                throw new FeaturesDTOException(Resources.FeatureDTOXmlReadError, ex);
            }
        }

        public new void Write(Stream stream)
        {
            try
            {
                var xmlWriter =
                    new XmlTextWriter(stream, Encoding)
                    {
                        Formatting = Formatting.Indented,
                        Indentation = 2
                    };
                FrameworkSerializer.Serialize(xmlWriter, this);
            }
            catch (Exception ex)
            {
                throw new FeaturesDTOException(Resources.FeatureDTOWriteError, ex);
            }
        }
    }
}
