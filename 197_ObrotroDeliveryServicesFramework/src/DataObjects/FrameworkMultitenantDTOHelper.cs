/*
 * Checks and copies the multi-tenant parts of the framework data read from the file: the tenant
 * list, the tenancy mode and the tenant each feature instance belongs to. ValidateFeatures first
 * runs the base checks on properties, classes and instances. It then reads the tenancy mode and
 * checks the tenants against it. Last, it checks each instance's TenantId against that mode and
 * the tenant list, and it wraps any failure in these later steps in a FeaturesDTOException.
 * GetTenants makes the copies of tenants and their certificates that go into the written data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.FileBased.Exceptions;
using Obrotro.DeliveryServices.Framework.FileBased.Helpers;
using Obrotro.DeliveryServices.Framework.FileBased.Properties;
using Obrotro.DeliveryServices.Framework.Tenant;
using Obrotro.DeliveryServices.Framework.Tenant.Exceptions;

namespace Obrotro.DeliveryServices.Framework.FileBased.DataObjects
{
    public class FrameworkMultiTenantDTOHelper : FrameworkDTOHelper
    {
        /// <summary>
        /// Populates a tenantId and returns a list of FrameworkTenant objects
        /// </summary>
        /// <param name="tenants">FrameworkTenant</param>
        /// <returns>List of tenant</returns>
        public static List<FrameworkTenant> GetTenants(IList<FrameworkTenant> tenants)
        {
            // A null or empty input gives a new empty list, so callers never receive null.
            List<FrameworkTenant> tenantList;
            if (tenants != null && tenants.Count > 0)
            {
                // Presizing to tenants.Count fits the one-for-one projection that follows.
                tenantList = new List<FrameworkTenant>(tenants.Count);
                // Each tenant becomes a new FrameworkTenant, so the returned list shares no tenant
                // or certificate list with the caller's objects.
                tenantList.AddRange(tenants.Select(tenant => new FrameworkTenant
                {
                    Name = tenant.Name, Id = tenant.Id, Certificates = CloneCertificates(tenant.Certificates)
                }));
            }
            else
            {
                tenantList = new List<FrameworkTenant>();
            }
            return tenantList;
        }

        private static List<FrameworkTenantCertificate> CloneCertificates(IEnumerable<FrameworkTenantCertificate> from)
        {
            // Each certificate is copied through the FrameworkTenantCertificate copy constructor
            // into a fresh list.
            return new List<FrameworkTenantCertificate>(from.Select(c => new FrameworkTenantCertificate(c)));
        }

        /// <summary>
        /// Validates the features in the file
        /// </summary>
        /// <param name="properties">Framework property</param>
        /// <param name="classes">Feature class</param>
        /// <param name="instances">Feature instance</param>
        public static void ValidateFeatures(List<FrameworkPropertyDTO> properties, List<FrameworkTenant> tenants, List<FeatureClass> classes, List<FeatureInstanceDTO> instances)
        {
            // Validate Framework properties, Feature classes and Feature instances
            FrameworkDTOHelper.ValidateFeatures(properties, classes, instances);

            // The base validation runs outside this try, so its exceptions reach the caller
            // unwrapped. Only failures from here on become FeaturesDTOException.
            try
            {
                // Validate tenants
                var multiTenant = ValidateTenants(properties, tenants, instances);

                // Validate Features
                if (classes != null)
                {
                    // Instance checks are gated on classes being non-null, not on instances. The
                    // tenancy mode found above is passed in, so both checks agree on it.
                    ValidateFeatureInstances(multiTenant, tenants, instances);
                }
            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception, so the specific tenant or
                // format error stays available.
                throw new FeaturesDTOException(Resources.FeatureDTOReadError, ex);
            }
        }

        private static bool ValidateTenants(IEnumerable<FrameworkPropertyDTO> properties, List<FrameworkTenant> tenants, List<FeatureInstanceDTO> featureInstances)
        {
            // With no MultipleTenancyMode property, the mode stays false (single tenant).
            var multiTenant = false;

            var tenancyProperty = properties.FirstOrDefault(p => p.Name == "MultipleTenancyMode");
            if (tenancyProperty != null)
            {
                // bool.TryParse accepts "true" or "false" in any case, so "True" gives
                // multi-tenant mode, while "yes" or "1" throws FormatException.
                if (!bool.TryParse(tenancyProperty.Value, out multiTenant))
                {
                    throw new FormatException(Resources.InvalidTenancyModeValueError);
                }
            }

            if (multiTenant)
            {
                // Instances on the default tenant need no declared tenant. Only an instance naming
                // another id makes a tenant list mandatory.
                var requireTenants = featureInstances.Any(instance => instance.TenantId != FrameworkTenant.DefaultTenantId);
                if ((tenants.Count == 0) && (featureInstances.Count != 0) && requireTenants)
                {
                    throw new TenantException(Resources.NoTenantsDefinedError);
                }

                if (tenants.Count > 0)
                {
                    foreach (var tenant in tenants)
                    {
                        // Both the empty GUID and the default tenant id are reserved and cannot be
                        // used as ids for declared tenants.
                        if ((tenant.Id == Guid.Empty) || (tenant.Id == FrameworkTenant.DefaultTenantId))
                        {
                            throw new ArgumentOutOfRangeException("FrameworkTenant.Id");
                        }

                        if (String.IsNullOrEmpty(tenant.Name))
                        {
                            throw new ArgumentOutOfRangeException("FrameworkTenant.Name");
                        }

                        // This counts matches over the whole list for each tenant, so the check is
                        // quadratic. It reports the first tenant of a duplicate pair that the loop
                        // reaches.
                        if (tenants.Count(t => t.Id == tenant.Id) > 1)
                        {
                            throw new DuplicateTenantException(tenant.Id.ToString());
                        }

                        // Names compare ignoring case, so "Alpha" and "ALPHA" clash and the
                        // exception carries the first one's name.
                        if (tenants.Count(t => t.Name.Equals(tenant.Name, StringComparison.OrdinalIgnoreCase)) > 1)
                        {
                            throw new DuplicateTenantException(tenant.Name);
                        }

                        if ((tenant.Certificates != null) && (tenant.Certificates.Count > 0))
                        {
                            foreach (var cert in tenant.Certificates)
                            {
                                // Only non-empty certificate lists are checked, one certificate at
                                // a time.
                                FrameworkTenantCertificate.ValidateTenantCertificate(cert);
                            }
                        }
                    }
                }
            }
            else if (tenants.Count != 0)
            {
                // In single-tenant mode, any declared tenant is an error.
                throw new TenantException(Resources.TenantsNotExpectedError);
            }

            return multiTenant;
        }

        private static void ValidateFeatureInstances(bool multiTenant, List<FrameworkTenant> tenants, List<FeatureInstanceDTO> featureInstances)
        {
            if ((featureInstances != null) && (featureInstances.Count > 0))
            {
                foreach (var featureInstance in featureInstances)
                {
                    var tenantId = featureInstance.TenantId;
                    if (multiTenant)
                    {
                        // In multi-tenant mode, every instance must name a tenant. The empty GUID
                        // means unowned.
                        if (tenantId == Guid.Empty)
                        {
                            throw new TenantException(FileBasedControllerLocaliser.NoTenantInInstance(featureInstance));
                        }
                        // The default tenant id passes without a lookup. Any other id must match a
                        // declared tenant's Id.
                        if (tenantId != FrameworkTenant.DefaultTenantId)
                        {
                            var tenant = tenants.FirstOrDefault(t => t.Id == tenantId);
                            if (tenant == null)
                            {
                                throw new TenantException(FileBasedControllerLocaliser.InvalidTenantInInstance(featureInstance));
                            }
                        }
                    }
                    else if ((tenantId != Guid.Empty) && (tenantId != FrameworkTenant.DefaultTenantId))
                    {
                        // In single-tenant mode, only the empty GUID or the default tenant id are
                        // allowed. For example, an instance carrying a declared tenant's id is
                        // still rejected here.
                        throw new TenantException(FileBasedControllerLocaliser.InvalidTenantInInstance(featureInstance));
                    }
                }
            }
        }
    }
}
