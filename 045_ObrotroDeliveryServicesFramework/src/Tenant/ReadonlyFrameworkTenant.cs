using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Obrotro.DeliveryServices.Framework.Tenant
{
    /// <summary>
    /// Read-only view of a tenant, as the framework controller hands it out.
    /// </summary>
    public class ReadonlyFrameworkTenant
    {
        public ReadonlyFrameworkTenant(FrameworkTenant tenant)
        {
            if (tenant == null)
            {
                throw new ArgumentNullException("tenant");
            }

            Id = tenant.Id;
            Name = tenant.Name;
            Certificates = new ReadOnlyCollection<FrameworkTenantCertificate>(tenant.Certificates.ToList());
        }

        public Guid Id { get; private set; }

        public string Name { get; private set; }

        public ReadOnlyCollection<FrameworkTenantCertificate> Certificates { get; private set; }
    }
}
