/*
 * Builds list records for tenants from ReadonlyFrameworkTenant objects. Each FrameworkTenantInfo
 * keeps the tenant's name and Id plus one FrameworkTenantCertificateInfo per tenant certificate,
 * holding just its thumbprint. FrameworkTenantsInfo is a plain list of these records.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Framework.Tenant;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Contract
{
    public class FrameworkTenantCertificateInfo
    {
        public FrameworkTenantCertificateInfo() { }

        /// <summary>
        /// Copies only the Thumbprint property; a null cert throws NullReferenceException.
        /// </summary>
        public FrameworkTenantCertificateInfo(FrameworkTenantCertificate cert)
        {
            Thumbprint = cert.Thumbprint;
        }

        /// <summary>
        /// Current Thumbprint
        /// </summary>
        public string Thumbprint { get; set; }
    }

    /// <summary>
    /// Tenant information
    /// </summary>
    public class FrameworkTenantsInfo : List<FrameworkTenantInfo>
    {
    }

    public class FrameworkTenantInfo
    {
        /// <summary>
        /// Leaves Certificates null, whereas the tenant-taking constructor always creates a list.
        /// </summary>
        public FrameworkTenantInfo()
        {
            
        }

        public FrameworkTenantInfo(ReadonlyFrameworkTenant tenant)
        {
            Name = tenant.Name;
            Id = tenant.Id;
            // Created before the null check, so a tenant whose Certificates is null yields an
            // empty list rather than null.
            Certificates = new List<FrameworkTenantCertificateInfo>();
            if(tenant.Certificates != null)
            {
                Certificates.AddRange(tenant.Certificates.Select(c =>  new FrameworkTenantCertificateInfo(c)));
            }
        }

        /// <summary>
        /// Name of the tenant.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Unique identification for a tenant
        /// </summary>
        public System.Guid Id { get; set; }

        /// <summary>
        /// The Certificate information
        /// </summary>
        public List<FrameworkTenantCertificateInfo> Certificates
        {
            get;
            set;
        }
    }
}
