namespace Obrotro.DeliveryServices.Framework.FileBased.DataObjects
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Data transport object which specifies the DTO
    /// format for DeliveryServices IIS Websites.
    /// </summary>
    [Serializable]
    public class SiteDTO
    {
        /// <summary>
        /// Name of hostbaseUrl element.
        /// </summary>
        public const string HostbaseElement = "hostbaseUrl";

        /// <summary>
        /// Name of siteId element.
        /// </summary>
        public const string SiteIdElement = "siteId";

        /// <summary>
        /// Name of the reference element.
        /// </summary>
        public const string ReferenceElement = "reference";

        /// <summary>
        /// Gets or sets the hostbase/base Url of a tenant.
        /// </summary>
        [XmlElement(ElementName = HostbaseElement, IsNullable = false)]
        public string HostbaseUrl { get; set; }

        /// <summary>
        /// Gets or sets the siteId of a tenant.
        /// </summary>
        [XmlElement(ElementName = SiteIdElement, IsNullable = true)]
        public string SiteId { get; set; }

        /// <summary>
        /// Gets or sets the reference string for this site. 
        /// </summary>
        [XmlElement(ElementName = ReferenceElement, IsNullable = true)]
        public string Reference { get; set; }
    }
}
