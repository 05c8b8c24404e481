namespace Obrotro.DeliveryServices.Framework.FileBased.DataObjects
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Obrotro.DeliveryServices.Framework.Tenant;
    using Obrotro.DeliveryServices.Framework.Tenant.Exceptions;

    using Obrotro.DeliveryServices.Framework.Feature;
    using Obrotro.DeliveryServices.Framework.FileBased.Exceptions;
    using Obrotro.DeliveryServices.Framework.FileBased.Helpers;
    using Obrotro.DeliveryServices.Framework.FileBased.Properties;

    using TenantException = Obrotro.DeliveryServices.Framework.FileBased.Exceptions.TenantException;

    /// <summary>
    /// Takes collections of Framework DTO concrete types and converts them to
    /// interface types that are used internally by the selector module.
    /// </summary>
    public class FrameworkMultiTenantDTOHelper : FrameworkDTOHelper
    {
        /// <summary>
        /// Convert a list of DTO objects to interface based objects
        /// </summary>
        /// <param name="tenants">The DTO object to convert</param>
        /// <returns>An interface based list of tenants</returns>
        public static List<FrameworkTenant> GetTenants(IList<FrameworkTenant> tenants)
        {
            // Certificates are cloned one by one so the result shares no certificate objects with
            // the source, unlike the class copy in the base helper.
            List<FrameworkTenant> result;

            if (tenants != null && tenants.Count > 0)
            {
                result = new List<FrameworkTenant>(tenants.Count);

                result.AddRange(
                    tenants.Select(
                        tenant =>
                        new FrameworkTenant()
                        {
                            Name = tenant.Name,
                            Id = tenant.Id,
                            Certificates = CloneCertificates(tenant.Certificates)
                        }));
            }
            else
            {
                result = new List<FrameworkTenant>();
            }

            return result;
        }

        /// <summary>
        /// A null collection throws here; callers must pass a list, even if empty.
        /// </summary>
        private static List<FrameworkTenantCertificate> CloneCertificates(IEnumerable<FrameworkTenantCertificate> from)
        {
            return new List<FrameworkTenantCertificate>(from.Select((c) => new FrameworkTenantCertificate(c)));
        }

        /// <summary>
        /// Validate features on multiple tenants
        /// </summary>
        public static void ValidateFeatures(List<FrameworkPropertyDTO> properties, List<FrameworkTenant> tenants, List<FeatureClass> classes, List<FeatureInstanceDTO> instances)
        {
            // first validate common features
            ValidateFeatures(properties, classes, instances);

            // validate specific to multi-tenant
            try
            {
                // Tenants are checked even when classes is null; only the per-instance tenant
                // check needs classes.
                bool multiTenant = ValidateTenants(properties, tenants, instances);

                if (classes != null)
                {
                    ValidateFeatureInstances(multiTenant, tenants, instances);
                }
            }
            catch (Exception exception)
            {
                throw new FeaturesDTOException(Resources.FeatureDTOReadError, exception);
            }
        }

        /// <summary>
        /// Validate the list of tenants against the tenancy mode property
        /// This method should detect any errors that are not already caught
        /// by the Schema definition (Xsd)
        /// </summary>
        /// <param name="properties">
        /// The framework properties, which may hold the tenancy mode
        /// </param>
        /// <param name="tenants">
        /// The list of tenants. This collection can be empty if the system is not multi-tenant.
        /// </param>
        /// <param name="featureInstances">
        /// The collection of feature instances (objects)
        /// </param>
        /// <returns> Whether the system is configured to deployed to multiple tenants.</returns>
        private static bool ValidateTenants(IEnumerable<FrameworkPropertyDTO> properties, List<FrameworkTenant> tenants, List<FeatureInstanceDTO> featureInstances)
        {
            bool multiTenantProperty = false;
            // Only an exact, case-sensitive name matches. A missing property means single tenancy;
            // a value that bool.TryParse rejects, such as "yes", fails instead of defaulting to
            // false.
            FrameworkPropertyDTO propertyMultiTenant = properties.FirstOrDefault(p => p.Name == "MultipleTenancyMode");
            if (propertyMultiTenant != null)
            {
                if (!Boolean.TryParse(propertyMultiTenant.Value, out multiTenantProperty))
                {
                    throw new FormatException(Resources.InvalidTenancyModeValueError);
                }
            }

            if (multiTenantProperty)
            {
                // If theres a feature instance for the default tenant, it is implicit: ignore.
                bool hasNonDefaultTenant =
                    featureInstances.Any(instance => instance.TenantId != FrameworkTenant.DefaultTenantId);

                // When dealing with node deployment, we may add instances to existing tenants w/o declaring tenants
                if ((tenants.Count == 0 && featureInstances.Count != 0) && hasNonDefaultTenant)
                {
                    throw new TenantException(Resources.NoTenantsDefinedError);
                }

                // A null tenants list throws NullReferenceException, which the caller wraps.
                if (tenants.Count > 0)
                {
                    foreach (FrameworkTenant tenant in tenants)
                    {
                        if (tenant.Id == Guid.Empty || tenant.Id == FrameworkTenant.DefaultTenantId)
                        {
                            throw new ArgumentOutOfRangeException("FrameworkTenant.Id");
                        }

                        if (string.IsNullOrEmpty(tenant.Name))
                        {
                            throw new ArgumentOutOfRangeException("FrameworkTenant.Name");
                        }

                        // Each duplicate check counts over the whole list, so this is quadratic in
                        // the number of tenants; fine for the small lists a setup file holds.
                        if (tenants.Count(t => t.Id == tenant.Id) > 1)
                        {
                            throw new DuplicateTenantException(tenant.Id.ToString());
                        }

                        // Names are unique regardless of case, so "Alpha" and "ALPHA" are
                        // duplicates, while ids compare exactly.
                        if (tenants.Count(t => t.Name.Equals(tenant.Name, StringComparison.OrdinalIgnoreCase)) > 1)
                        {
                            throw new DuplicateTenantException(tenant.Name);
                        }

                        if (tenant.Certificates != null && tenant.Certificates.Count > 0)
                        {
                            foreach (FrameworkTenantCertificate certificate in tenant.Certificates)
                            {
                                FrameworkTenantCertificate.ValidateTenantCertificate(certificate);
                            }
                        }
                    }
                }
            }
            else
            {
                // multi-tenancy not set
                if (tenants.Count != 0)
                {
                    throw new TenantException(Resources.TenantsNotExpectedError);
                }
            }

            return multiTenantProperty;
        }

        /// <summary>
        /// Validate the list of featureInstances
        /// This method should detect any errors that are not already caught
        /// by the Schema definition (Xsd)
        /// </summary>
        /// <param name="multiTenant">
        /// A value indicatings whether the kit is configured to serve multiple tenants
        /// </param>
        /// <param name="tenants">
        /// The list of tenants. This collection can be empty if the system is not multi-tenant.
        /// </param>
        /// <param name="featureInstances">
        /// The collection of feature instances (objects)
        /// </param>
        private static void ValidateFeatureInstances(bool multiTenant, List<FrameworkTenant> tenants, List<FeatureInstanceDTO> featureInstances)
        {
            if (featureInstances != null && featureInstances.Count > 0)
            {
                foreach (FeatureInstanceDTO featureInstance in featureInstances)
                {
                    Guid tenantId = featureInstance.TenantId;
                    if (multiTenant)
                    {
                        // In multi-tenant mode every instance must name a tenant; the default
                        // tenant id is accepted without being declared.
                        if (tenantId == Guid.Empty)
                        {
                            throw new TenantException(
                                FileBasedControllerLocaliser.NoTenantInInstance(
                                    featureInstance));
                        }

                        if (tenantId != FrameworkTenant.DefaultTenantId)
                        {
                            FrameworkTenant tenant = tenants.FirstOrDefault(t => t.Id == tenantId);
                            if (tenant == null)
                            {
                                throw new TenantException(
                                    FileBasedControllerLocaliser.InvalidTenantInInstance(
                                        featureInstance));
                            }
                        }
                    }
                    else
                    {
                        // In single-tenant mode an instance may leave the tenant empty or use the
                        // default tenant, and nothing else.
                        if (tenantId != Guid.Empty && tenantId != FrameworkTenant.DefaultTenantId)
                        {
                            throw new TenantException(
                                FileBasedControllerLocaliser.InvalidTenantInInstance(
                                    featureInstance));
                        }
                    }
                }
            }
        }
    }
}
