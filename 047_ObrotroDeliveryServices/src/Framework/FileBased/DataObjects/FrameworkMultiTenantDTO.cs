namespace Obrotro.DeliveryServices.Framework.FileBased.DataObjects
{
    using System;
    using System.Collections.Generic;
    using System.Xml;

    using Obrotro.DeliveryServices.Framework.Tenant;
    using Obrotro.DeliveryServices.Framework.Tenant.Exceptions;

    using System.Xml.Serialization;

    using Obrotro.DeliveryServices.Framework.Feature;
    using Obrotro.DeliveryServices.Framework.FileBased.Exceptions;
    using Obrotro.DeliveryServices.Framework.FileBased.Properties;

    using System.IO;

    /// <summary>
    /// Framework data transport object that also holds the configured tenants.
    /// </summary>
    [XmlRoot(ElementName = "framework", Namespace = "http://framework.example/delivery-services/2-0/framework/")]
    public class FrameworkMultiTenantDTO : FrameworkDTO
    {
        /// <summary>
        /// The namespace associated with multi-tenant-change elements.
        /// </summary>
        public const string MultiTenantNamespace = "http://framework.example/delivery-services/2-3/framework/";

        /// <summary>
        /// Name of the tenants element
        /// </summary>
        public const string TenantsElement = "tenants";

        /// <summary>
        /// Name of the tenant element
        /// </summary>
        public const string TenantElement = "tenant";

        /// <summary>
        /// Built once and reused because creating an XmlSerializer for a type is costly; the
        /// default namespace matches the XmlRoot namespace, while tenants use the separate
        /// multi-tenant namespace.
        /// </summary>
        private static readonly XmlSerializer FrameworkSerializer = new XmlSerializer(typeof(FrameworkMultiTenantDTO), "http://framework.example/delivery-services/2-0/framework/");

        /// <summary>
        /// The collection of tenants that are configured for deployment
        /// </summary>
        [XmlArray(ElementName = TenantsElement, IsNullable = true, Namespace = MultiTenantNamespace)]
        [XmlArrayItem(ElementName = TenantElement, Namespace = MultiTenantNamespace)]
        public List<FrameworkTenant> Tenants { get; set; }

        /// <summary>
        /// Read a stream containing a Xml document and create a FrameworkDTO object
        /// </summary>
        /// <param name="stream">
        /// The stream containing the document
        /// </param>
        /// <returns>
        /// The FrameworkDTO object
        /// </returns>
        public static FrameworkMultiTenantDTO Read(Stream stream)
        {
            try
            {
                // Whitespace nodes are dropped before deserialising so the indented output of
                // Write reads back the same way.
                var reader = new XmlTextReader(stream) { WhitespaceHandling = WhitespaceHandling.None };

                var dto = FrameworkSerializer.Deserialize(reader) as FrameworkMultiTenantDTO;
                // A document whose root is not this type gives null and is returned without
                // validation.
                if (dto != null)
                {
                    // A null Features section throws NullReferenceException here, which is not an
                    // InvalidOperationException and so escapes unwrapped.
                    FrameworkMultiTenantDTOHelper.ValidateFeatures(dto.FrameworkProperties, dto.Tenants, dto.Features.FeatureClasses, dto.Features.FeatureInstances);
                }

                return dto;
            }
            catch (InvalidOperationException ex)
            {
                throw new FeaturesDTOException(Resources.FeatureDTOXmlReadError, ex);
            }
        }

        /// <summary>
        /// Write the FrameworkDTO object to a stream, in xml format and UTF8 encoding
        /// </summary>
        /// <param name="stream">
        /// The Stream to write to.
        /// </param>
        public void Write(Stream stream)
        {
            try
            {
                // The writer is not flushed or closed here; the serializer writes the whole
                // document, and the stream stays open and owned by the caller.
                var xmlTextWriter = new XmlTextWriter(stream, FrameworkDTO.Encoding);
                xmlTextWriter.Formatting = Formatting.Indented;
                xmlTextWriter.Indentation = 2;
                FrameworkSerializer.Serialize(xmlTextWriter, this);
            }
            catch (Exception exception)
            {
                throw new FeaturesDTOException(Resources.FeatureDTOWriteError, exception);
            }
        }
    }
}
