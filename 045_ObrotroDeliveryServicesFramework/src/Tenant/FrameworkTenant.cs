using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obrotro.DeliveryServices.Framework.Tenant
{
    /// <summary>
    /// A tenant of the framework in multiple tenancy mode, with the certificates it owns.
    /// </summary>
    [Serializable]
    public class FrameworkTenant
    {
        /// <summary>
        /// Id of the default tenant, which holds every feature instance outside multiple tenancy.
        /// It is never stored among the framework's tenants.
        /// </summary>
        public static readonly Guid DefaultTenantId = new Guid("7d2c6a48-5a35-4c11-9a5e-0f3b1c2d9e01");

        public static readonly ReadonlyFrameworkTenant DefaultTenant =
            new ReadonlyFrameworkTenant(new FrameworkTenant { Id = DefaultTenantId, Name = "Default" });

        public FrameworkTenant()
        {
            Certificates = new List<FrameworkTenantCertificate>();
        }

        [XmlAttribute("id")]
        public Guid Id { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlArray("certificates"), XmlArrayItem("certificate")]
        public List<FrameworkTenantCertificate> Certificates { get; set; }
    }
}
