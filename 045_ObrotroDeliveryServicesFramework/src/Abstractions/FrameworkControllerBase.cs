/*
 * Keeps the in-memory model of an installed framework and performs the operations that change it:
 * framework properties, feature classes keyed by type, feature instances keyed by id, tenants,
 * replicated folders and IIS sites. A feature package goes through an Extractor into a temporary
 * folder and is checked against its feature toggle, already-registered classes and class
 * dependencies. It is then moved into the features path, installed, given an administrators access
 * rule and registered through AddClass; uninstall first checks instances, dependents and locked
 * files. Instances are created under a parent within class multiplicity and dependency limits,
 * deployed, then recorded, and deletion retracts leaf instances in an order from
 * FeatureDependencyHelper. Tenant and certificate ownership rules apply only while the
 * MultipleTenancyMode property parses as true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
using Obrotro.DeliveryServices.Framework.Diagnostics;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Install.Exceptions;
using Obrotro.DeliveryServices.Framework.Install.Metadata;
using Obrotro.DeliveryServices.Framework.Install.ZipPackage;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.Framework.Properties;
using Obrotro.DeliveryServices.Framework.Tenant;
using Obrotro.DeliveryServices.Framework.Tenant.Exceptions;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.Framework.Utilities.Exceptions;
using static Obrotro.DeliveryServices.Framework.Utilities.ServiceUtilities;

namespace Obrotro.DeliveryServices.Framework.Abstractions
{
    public abstract partial class FrameworkControllerBase : IFrameworkController
    {
        /// <summary>
        /// Name of the multi-tenancy property which indicates if the controller is operating in single tenancy or
        /// multi-tenancy mode.
        /// </summary>
        public const string TenancyModePropertyKey = "MultipleTenancyMode";

        /// <summary>
        /// Name of the parameter indicating that the name to which this instance will map to.
        /// </summary>
        public const string ReadOnlyDataInstanceNameKey = "Name";

        /// <summary>
        /// Name of the parameter indicating that the cmdlet to which this instance will map to.
        /// </summary>
        public const string ReadOnlyDataCmdletKey = "Cmdlet";

        /// <summary>
        /// Name of the parameter indicating that the snapin to which this instance will map to.
        /// </summary>
        public const string ReadOnlyDataSnapinKey = "Snapin";

        /// <summary>
        /// Name of the parameter indicating that the tenant id to which this instance will map to.
        /// </summary>
        public const string ReadOnlyDataTenantIdKey = "Tenant";

        /// <summary>
        /// Name of the parameter indicating that the tenant id to which this instance will map to based on user input.
        /// </summary>
        public const string ParameterDataTenantIdKey = "TenantId";

        /// <summary>
        /// Name of the parameter indicating host base URL for this framework instance.
        /// </summary>
        public const string FrameworkHostBaseUrlPropertyKey = "HostBaseUrl";

        /// <summary>
        /// Name of the parameter indicating IIS Web Site Id for this framework instance.
        /// </summary>
        public const string FrameworkIisWebSiteIdPropertyKey = "SelectedIISWebSiteId";

        /// <summary>
        /// Certificate thumbprint data key.
        /// </summary>
        public const string CertificateThumbprintDataKey = "CertificateThumbprint";

        /// <summary>
        /// Name/value pairs read through GetFrameworkProperty; the tenancy mode, host base URL and
        /// IIS site id are stored here under the key constants above.
        /// </summary>
        protected Dictionary<string, string> frameworkProperties;
        /// <summary>
        /// Registered feature classes keyed by their Type guid; AddClass refuses a second class
        /// with the same key.
        /// </summary>
        protected Dictionary<Guid, FeatureClass> featureClasses;
        /// <summary>
        /// Deployed feature instances keyed by instance Id; DeployInstance adds an entry only after
        /// Deploy succeeds, and DeleteLeafInstance removes it only after Retract succeeds.
        /// </summary>
        protected Dictionary<Guid, IFeatureInstance> featureInstances;
        /// <summary>
        /// Non-default tenants with the certificates they own; the default tenant is never stored
        /// here, so lookups by its id return null.
        /// </summary>
        protected List<FrameworkTenant> featureTenants;

        /// <summary>
        /// Service name for the Windows Procsess Activation service.
        /// </summary>
        private const string WindowsProcessActivationServiceName = "WAS";

        /// <summary>
        /// Service name for the W3 Publishing Service.
        /// </summary>
        private const string WWWPublishingServiceName = "W3SVC";

        /// <summary>
        /// Service name for the W3 Logging Service.
        /// </summary>
        private const string W3CLoggingServiceName = "w3logsvc";

        /// <summary>
        /// Name of the parameter indicating if an instance is to be assigned to a service.
        /// </summary>
        public const string ReadOnlyServiceNameKey = "IsService";

        /// <summary>
        /// Name of the parameter indicating that name of the Windows service for which this instance will map to.
        /// </summary>
        public const string ReadOnlyWindowsServiceNameKey = "WindowsServiceName";

        /// <summary>
        /// Full, normalised folder paths, kept without case-insensitive duplicates by
        /// SetReplicatedFolder.
        /// </summary>
        protected List<string> ReplicatedFolders { get; set; }

        /// <summary>
        /// Sites configured for this framework; at most one entry per SiteId is created by SetSite,
        /// and RemoveSite clears the host base URL and IIS site id properties once the list becomes
        /// empty.
        /// </summary>
        protected List<Site> Sites { get; set; }

        /// <summary>
        /// Site Id key used to write site id to instance.
        /// </summary>
        private const string SiteIdKey = "SiteID";

        /// <summary>
        /// Version of the assembly that contains this class, read again on every access.
        /// </summary>
        public static Version FrameworkVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version; }
        }

        protected FrameworkControllerBase()
        {
            // All collections are created in Clear, so a new controller starts with an empty model
            // and no member is ever null.
            Clear();
        }

        /// <summary>
        /// Replaces each collection with a new empty one rather than emptying it, so a wrapper
        /// returned earlier by ReplicatedFolderNames keeps showing the old list, while snapshots
        /// such as FeatureClasses are unaffected anyway.
        /// </summary>
        protected void Clear()
        {
            ReplicatedFolders = new List<string>();
            frameworkProperties = new Dictionary<string, string>();
            featureInstances = new Dictionary<Guid, IFeatureInstance>();
            featureClasses = new Dictionary<Guid, FeatureClass>();
            featureTenants = new List<FrameworkTenant>();
            Sites = new List<Site>();
        }

        #region IFrameworkController Members

        public virtual ReadOnlyCollection<FeatureClass> FeatureClasses
        {
            // Returns a snapshot copy of the values; classes added or removed later do not appear
            // in a collection already handed out.
            get { return new ReadOnlyCollection<FeatureClass>(featureClasses.Values.ToList()); }
        }

        public virtual ReadOnlyCollection<IFeatureInstance> FeatureInstances
        {
            // Snapshot of the current instances, in the dictionary's enumeration order.
            get { return new ReadOnlyCollection<IFeatureInstance>(featureInstances.Values.ToArray()); }
        }

        /// <summary>
        /// Checks the Framework Controller Properties to determine whether the controller is operating in
        /// single tenancy or multi-tenancy mode.
        /// </summary>
        public bool IsMultipleTenancyMode
        {
            get
            {
                // A missing property, an empty value or any text that bool.TryParse rejects all
                // mean single tenancy; only "true" in any letter case (for example "True")
                // switches multi-tenancy on.
                var tenantModeKeyValue = GetFrameworkProperty(TenancyModePropertyKey);

                if (string.IsNullOrEmpty(tenantModeKeyValue))
                    return false;

                bool isMultiMode;
                if (bool.TryParse(tenantModeKeyValue, out isMultiMode))
                    return isMultiMode;

                return false;
            }
        }

        /// <summary>
        /// Returns read-only framework tenants.
        /// </summary>
        public ReadOnlyCollection<ReadonlyFrameworkTenant> Tenants
        {
            // Each call wraps every stored tenant in a new ReadonlyFrameworkTenant, so callers
            // cannot change tenant data through this list.
            get { return new ReadOnlyCollection<ReadonlyFrameworkTenant>(featureTenants.Select(t => new ReadonlyFrameworkTenant(t)).ToList()); }
        }

        /// <summary>
        /// Gets the default tenant.
        /// </summary>
        public ReadonlyFrameworkTenant DefaultTenant
        {
            // The default tenant comes from FrameworkTenant and is not held in featureTenants.
            get { return FrameworkTenant.DefaultTenant; }
        }

        /// <summary>
        /// Add a new tenant. 
        /// </summary>
        /// <param name="tenantName"> The name of the tenant to add.</param>
        /// <returns>Returns a new tenant.</returns>
        /// <exception cref="MultipleTenancyModeRequiredException">Thrown
        /// if the framework controller is currently set to single tenant mode.</exception>
        public FrameworkTenant AddTenant(string tenantName)
        {
            // A fresh random id means duplicates can only arise from the name check in the
            // overload below.
            var tenantId = Guid.NewGuid();
            return AddTenant(tenantId, tenantName);
        }

        /// <summary>
        /// Add a new tenant. 
        /// </summary>
        /// <param name="tenantId"> The Id of the tenant to add.</param>
        /// <param name="tenantName"> The name of the tenant to add.</param>
        /// <returns>Returns a new tenant.</returns>
        /// <exception cref="MultipleTenancyModeRequiredException">Thrown
        /// if the framework controller is currently set to single tenant mode.</exception>
        public FrameworkTenant AddTenant(Guid tenantId, string tenantName)
        {
            // Every tenant-changing method starts with this mode check, so a single-tenancy
            // controller rejects all of them before looking at arguments.
            if (!IsMultipleTenancyMode)
            {
                TraceLine("Error: Tenant functionality disabled, not in multiple tenant mode");
                throw new MultipleTenancyModeRequiredException(Resources.MultipleTenancyModeRequiredError);
            }

            // The default tenant's id is reserved, so it can never be stored as a regular tenant.
            if (tenantId == FrameworkTenant.DefaultTenantId)
            {
                TraceLine("Error: Tenant Id matches default tenant");
                throw new ArgumentOutOfRangeException("tenantId");
            }

            // The name is trimmed before validation and storage, so "  Alpha " is stored as
            // "Alpha", and a null or whitespace-only name is rejected.
            var trimmedName = tenantName == null ? null : tenantName.Trim();
            if (string.IsNullOrEmpty(trimmedName))
            {
                TraceLine("Error: Tenant name '{0}' invalid", tenantName);
                throw new ArgumentOutOfRangeException("tenantName");
            }

            // Names are unique ignoring case: with "Alpha" stored, adding "ALPHA" throws
            // DuplicateTenantException.
            var tenant = featureTenants.FirstOrDefault(t => t.Name.Equals(trimmedName, StringComparison.OrdinalIgnoreCase));
            if (tenant != null)
            {
                TraceLine("Error: Tenant with name '{0}' already exists", trimmedName);
                throw new DuplicateTenantException();
            }

            // Ids are unique as well; this matters only for the overload that takes a
            // caller-supplied id.
            tenant = featureTenants.FirstOrDefault(t => t.Id == tenantId);
            if (tenant != null)
            {
                TraceLine("Error: Tenant with Id '{0}' already exists", tenantId);
                throw new DuplicateTenantException();
            }

            // The new tenant is appended with an empty certificate set and is returned as the live
            // object, not a read-only copy.
            tenant = new FrameworkTenant {Id = tenantId, Name = trimmedName};
            featureTenants.Add(tenant);

            TraceLine("Tenant added with Id '{0}' and Name '{1}'", tenantId, trimmedName);

            return tenant;
        }

        /// <summary>
        /// Add certificate ownership to the tenant.
        /// </summary>
        /// <param name="tenantId">The tenant Id.</param>
        /// <param name="certificateThumbprint">The certificate thumbprint.</param>
        /// <exception cref="MultipleTenancyModeRequiredException">Thrown
        /// if the framework controller is currently set to single tenant mode.</exception>
        public void AddTenantCertificateOwnership(Guid tenantId, string certificateThumbprint)
        {
            if (!IsMultipleTenancyMode)
            {
                TraceLine("Error: Tenant functionality disabled, not in multiple tenant mode");
                throw new MultipleTenancyModeRequiredException(Resources.MultipleTenancyModeRequiredError);
            }

            // Both the empty guid and the default tenant id are rejected because neither can
            // identify a stored tenant.
            if (tenantId == Guid.Empty)
            {
                TraceLine("Tenant Id '{0}' invalid", tenantId);
                throw new ArgumentOutOfRangeException("tenantId");
            }

            if (tenantId == FrameworkTenant.DefaultTenantId)
            {
                TraceLine("Tenant Id '{0}' invalid, is default tenant", tenantId);
                throw new ArgumentOutOfRangeException("tenantId");
            }

            // Check if tenant exists
            var tenant = featureTenants.FirstOrDefault(t => t.Id == tenantId);
            if (tenant == null)
            {
                TraceLine("No tenant with Id '{0}' found", tenantId);
                throw new TenantNotFoundException(string.Format(Resources.TenantNotFoundError, tenantId));
            }

            // Thumbprints are normalised to upper case before the format check and before every
            // comparison, so "ab12…" and "AB12…" count as the same certificate.
            var upperThumbprint = certificateThumbprint.ToUpperInvariant();
            if (!FrameworkTenantCertificate.IsWellFormedCertificateThumbprint(upperThumbprint))
            {
                TraceLine("Error: Certificate thumbprint '{0}' not well formed", certificateThumbprint);
                throw new ArgumentOutOfRangeException("certificateThumbprint");
            }

            // Check if certificate is already owned
            var tenants = featureTenants.Where(t => t.Id != tenantId && t.Certificates.Any(c => c.Thumbprint == upperThumbprint)).ToList();
            if (tenants.Count != 0)
            {
                TraceLine("Error: Certificate with thumbprint '{0}' is already owned by another tenant", certificateThumbprint);
                throw new CertificateOwnershipException(string.Format(Resources.CertificateAlreadyOwnedError, certificateThumbprint));
            }

            // Make sure certificate isn't already owned by an instance used directly
            var instances =
                featureInstances.Values.Where(f => f.Data.ContainsKey(CertificateThumbprintDataKey) && f.Data[CertificateThumbprintDataKey] == upperThumbprint).ToList();
            if (instances.Count > 0)
            {
                TraceLine("Error: Certificate with thumbprint '{0}' is already owned by instance '{1}'", certificateThumbprint, instances[0].Id);
                throw new CertificateOwnershipException(string.Format(Resources.CertificateAlreadyOwnedError, certificateThumbprint));
            }

            // Check if the tenant already owns the certificate, return
            if (tenant.Certificates.Any(c => c.Thumbprint.ToUpperInvariant() == upperThumbprint))
            {
                TraceLine("Tenant '{0}' already owns certificate '{1}'", tenant.Id, certificateThumbprint);
                return;
            }

            // Stored in upper case so the exact comparisons used by the other ownership checks
            // find it.
            tenant.Certificates.Add(new FrameworkTenantCertificate() {Thumbprint = upperThumbprint});
            TraceLine("Added certificate '{0}' to tenant '{1}'", certificateThumbprint, tenant.Id);
        }

        /// <summary>
        /// Add certificate ownership to the feature instance.
        /// </summary>
        /// <param name="instanceId">The feature instance Id.</param>
        /// <param name="certificateThumbprint">The certificate thumbprint.</param>
        /// <exception cref="MultipleTenancyModeRequiredException">Thrown
        /// if the framework controller is currently set to single tenant mode.</exception>
        /// <remarks>
        /// This allows non-tenant (default tenant) feature instances to directly own certificates.
        /// The use case for this is certificate sharing between a non-tenant service and a tenant instance.
        /// Certificates are normal owned by a tenant.
        /// </remarks>
        public void AddInstanceCertificateOwnership(Guid instanceId, string certificateThumbprint)
        {
            if (!IsMultipleTenancyMode)
            {
                TraceLine("Error: Instance certificate functionality disabled, not in multiple tenant mode");
                throw new MultipleTenancyModeRequiredException(Resources.MultipleTenancyModeRequiredError);
            }

            // Check if instance exists
            IFeatureInstance instance;
            // Ownership is recorded in the instance's Data under CertificateThumbprint, so the
            // instance must already exist in featureInstances.
            if (!featureInstances.TryGetValue(instanceId, out instance))
            {
                TraceLine("Error: No feature instance was found with Id '{0}'", instanceId);
                throw new FeatureInstanceNotFoundException(instanceId);
            }

            // Check if the instance can own a certificate
            if (instance.TenantId != FrameworkTenant.DefaultTenantId)
            {
                TraceLine("Error: A tenant owned instance cannot directly own a certificate, the certificate must be owned by the tenant");
                throw new CertificateOwnershipException(Resources.InstanceTenantInvalidForCertificateOwnershipError);
            }

            var upperThumbprint = certificateThumbprint.ToUpperInvariant();
            if (!FrameworkTenantCertificate.IsWellFormedCertificateThumbprint(upperThumbprint))
            {
                TraceLine("Error: Certificate thumbprint '{0}' not well formed", certificateThumbprint);
                throw new ArgumentOutOfRangeException("certificateThumbprint");
            }

            // Check if certificate is already owned by another instance
            var instances =
                featureInstances.Values.Where(
                    f => f.Id != instance.Id && f.Data.ContainsKey(CertificateThumbprintDataKey) && f.Data[CertificateThumbprintDataKey] == upperThumbprint).ToList();
            if (instances.Count != 0)
            {
                TraceLine("Error: Certificate with thumbprint '{0}' already owned by another instance", certificateThumbprint);
                throw new CertificateOwnershipException(string.Format(Resources.CertificateAlreadyOwnedError, certificateThumbprint));
            }

            // Check if certificate is already owned by a tenant
            var tenants = featureTenants.Where(t => t.Certificates.Any(c => c.Thumbprint == upperThumbprint)).ToList();
            if (tenants.Count > 0)
            {
                TraceLine("Error: Certificate with thumbprint '{0}' already owned by a tenant", certificateThumbprint);
                throw new CertificateOwnershipException(string.Format(Resources.CertificateAlreadyOwnedError, certificateThumbprint));
            }

            // Overwrites any thumbprint already stored on this instance, so an instance owns at
            // most one certificate directly.
            instance.Data[CertificateThumbprintDataKey] = upperThumbprint;
            TraceLine("Set certificate thumbprint for instance '{0}' to '{1}'", instance.Id, certificateThumbprint);
        }

        /// <summary>
        /// Check if the instance can use the certificate.
        /// </summary>
        /// <param name="instanceId">The feature instance Id.</param>
        /// <param name="certificateThumbprint">The certificate thumbprint.</param>
        public void CheckInstanceCertificateOwnership(Guid instanceId, string certificateThumbprint)
        {
            if (!IsMultipleTenancyMode)
            {
                TraceLine("Error: Instance certificate functionality disabled, not in multiple tenant mode");
                throw new MultipleTenancyModeRequiredException(Resources.MultipleTenancyModeRequiredError);
            }

            // Check if instance exists
            if (!featureInstances.ContainsKey(instanceId))
            {
                TraceLine("Error: No feature instance was found with Id '{0}'", instanceId);
                throw new FeatureInstanceNotFoundException(instanceId);
            }

            // The instance's TenantId may name the default tenant, which has no entry in
            // featureTenants; tenant is then null and later messages fall back to
            // DefaultTenant.Name.
            var instance = featureInstances[instanceId];

            // Check if instance is the default tenant
            var instanceIsDefaultTenant = instance.TenantId == FrameworkTenant.DefaultTenantId;

            // Check if the instances tenant exists
            var tenant = featureTenants.FirstOrDefault(t => t.Id == instance.TenantId);
            if (tenant == null && !instanceIsDefaultTenant)
            {
                TraceLine("Error: Tenant '{0}' for instance '{1}' not found", instance.TenantId, instance.Id);
                throw new TenantNotFoundException(string.Format(Resources.TenantNotFoundError, instance.TenantId));
            }

            var upperThumbprint = certificateThumbprint.ToUpperInvariant();
            if (!FrameworkTenantCertificate.IsWellFormedCertificateThumbprint(upperThumbprint))
            {
                TraceLine("Error: Certificate thumbprint '{0}' not well formed", certificateThumbprint);
                throw new ArgumentOutOfRangeException("certificateThumbprint");
            }

            // Check for tenants who own the certificate
            var tenants = featureTenants.Where(t => t.Certificates.Any(c => c.Thumbprint == upperThumbprint)).ToList();
            // Check if certificate is already owned by another instance (shared instances)
            var sharedInstances =
                featureInstances.Values.Where(f => f.Data.ContainsKey(CertificateThumbprintDataKey) && f.Data[CertificateThumbprintDataKey] == upperThumbprint).ToList();

            // Ownership data must be unambiguous: more than one owning tenant or more than one
            // owning instance is reported as an error before any match is attempted.
            if (tenants.Count > 1)
            {
                TraceLine("Error: Certificate with thumbprint '{0}' is owned by more than one tenant", certificateThumbprint);
                throw new CertificateOwnershipException(string.Format(Resources.CertificateMultipleTenantOwnershipError, certificateThumbprint));
            }

            if (sharedInstances.Count > 1)
            {
                TraceLine("Error: Certificate with thumbprint '{0}' is owned by more than one instance", certificateThumbprint);
                throw new CertificateOwnershipException(string.Format(Resources.CertificateMultipleInstanceOwnershipError, certificateThumbprint));
            }

            // Check if the certificate is unowned
            if (tenants.Count == 0)
            {
                // If no instances are using the cert it is not owned
                if (sharedInstances.Count == 0)
                {
                    TraceLine("Error: Certificate with thumbprint '{0}' is not owned by a tenant or a shared service", certificateThumbprint);
                    throw new CertificateOwnershipException(string.Format(Resources.CertificateNotOwnedError, certificateThumbprint));
                }
                // If the cert is used by an instance other than the default tenant it is mismatched
                else if (sharedInstances[0].TenantId != FrameworkTenant.DefaultTenantId)
                {
                    TraceLine("Error: Certificate ownership error. Certificate with thumbprint '{0}' is owned by a tenant instance '{1}'", certificateThumbprint,
                        sharedInstances[0].Id);
                    throw new CertificateOwnershipException(string.Format(Resources.CertificateOwnedByInstanceError, certificateThumbprint, sharedInstances[0].Id));
                }
            }
            // Check if the certificate is owned by the same Id as the instance
            else if (tenants[0].Id != instance.TenantId)
            {
                TraceLine("Error: Certificate ownership mismatch. Certificate with thumbprint '{0}' is owned by tenant '{1}' not '{2}'", certificateThumbprint,
                    tenants[0].Name, tenant == null ? DefaultTenant.Name : tenant.Name);
                throw new CertificateOwnershipException(string.Format(Resources.CertificateOwnershipMismatchError, certificateThumbprint, tenants[0].Name, tenant == null ? DefaultTenant.Name : tenant.Name));
            }
        }

        /// <summary>
        /// Remove tenant including certificate ownership. 
        /// </summary>
        /// <param name="tenantId"> The tenant Id to remove.</param>
        /// <exception cref="MultipleTenancyModeRequiredException">Thrown
        /// if the framework controller is currently set to single tenant mode.</exception>
        public void RemoveTenant(Guid tenantId)
        {
            if (!IsMultipleTenancyMode)
            {
                TraceLine("Tenant functionality disabled, not in multiple tenant mode");
                throw new MultipleTenancyModeRequiredException(Resources.MultipleTenancyModeRequiredError);
            }

            if (tenantId == Guid.Empty)
            {
                TraceLine("Tenant Id '{0}' invalid", tenantId);
                throw new ArgumentOutOfRangeException("tenantId");
            }

            if (tenantId == FrameworkTenant.DefaultTenantId)
            {
                TraceLine("Tenant Id '{0}' invalid, is default tenant", tenantId);
                throw new ArgumentOutOfRangeException("tenantId");
            }

            // The tenant is located before the instance check, so an unknown id reports
            // TenantNotFoundException even when instances would also block removal.
            var tenant = featureTenants.FirstOrDefault(t => t.Id == tenantId);
            if (tenant == null)
            {
                TraceLine("No tenant with Id '{0}' found", tenantId);
                throw new TenantNotFoundException(string.Format(Resources.TenantNotFoundError, tenantId));
            }

            // A tenant that still has any instance, service or otherwise, is kept; its instances
            // must be deleted first.
            if (featureInstances.Any(instance => instance.Value.TenantId == tenantId))
            {
                //Throw exception and return if the tenant owns instances, service or otherwise.
                TraceLine("Tenant with Id '{0}' owns instances, cannot remove", tenantId);
                throw new TenantOwnsInstancesException(string.Format(Resources.TenantOwnsInstancesError, tenantId));
            }

            // Removing the tenant object also drops the certificates it owned, since they live
            // only in its Certificates collection.
            featureTenants.Remove(tenant);
            TraceLine("Tenant with Id '{0}' removed", tenantId);
        }

        // Framework needs to keep track of the Sites that it has configured it has no need to determine 
        // what instances use a particular web site. As such there is no need for a SitePathChecker
        public virtual void SetReplicatedFolder(string folderPath)
        {
            // Both an empty path and one that IsFullLocalPath rejects raise the same
            // ArgumentOutOfRangeException.
            if (string.IsNullOrEmpty(folderPath))
            {
                throw new ArgumentOutOfRangeException("folderPath");
            }
            if (
                !folderPath.IsFullLocalPath())
            {
                throw new ArgumentOutOfRangeException("folderPath");
            }
            // DirectoryInfo.FullName normalises the path, so the same folder written in different
            // letter case is stored only once.
            var newFolder = new DirectoryInfo(folderPath);
            if (!ReplicatedFolders.Contains(newFolder.FullName, StringComparer.OrdinalIgnoreCase))
            {
                ReplicatedFolders.Add(newFolder.FullName);
            }
        }

        public virtual void RemoveReplicatedFolder(string folderPath)
        {
            if (string.IsNullOrEmpty(folderPath))
            {
                throw new ArgumentOutOfRangeException("folderPath");
            }
            // No full-path check is made here; a folder that is not in the list is silently
            // ignored.
            var folder = new DirectoryInfo(folderPath);
            if (ReplicatedFolders.Contains(folder.FullName, StringComparer.OrdinalIgnoreCase))
            {
                // The entry is found again by a lower-case comparison so that the stored spelling,
                // which may differ in case from the argument, is the one removed.
                ReplicatedFolders.RemoveAt(
                    ReplicatedFolders.FindIndex(fld => fld.ToLower() == folder.FullName.ToLower()));
            }
        }

        /// <summary>
        /// Adds a site to the list, if it does not exist, if it does the hostbase url and reference is updated.
        /// </summary>
        /// <param name="siteId">The id of the site to set</param>
        /// <param name="hostbaseUrl">The hostbase url</param>
        /// <param name="customerId">The internal Obrotro customer id, maybe null.</param>
        public void SetSite(long siteId, string hostbaseUrl, string customerId)
        {
            // The URL is validated and normalised before any state changes, so an invalid URL
            // leaves Sites unchanged.
            var url = HostbaseUtilities.ValidateHostBaseUrl(hostbaseUrl);
            
            var site = Sites.FirstOrDefault(item => item.SiteId == siteId);
            if (site == null)
            {
                site = new Site(url, siteId, customerId);
                Sites.Add(site);
            }
            else
            {
                // A null customer id keeps the reference already stored on an existing site, while
                // the host base URL is always replaced.
                if (customerId != null)
                {
                    site.Reference = customerId;
                }
                site.HostbaseUrl = url;
            }

            // Save is called after every successful change, as RemoveSite does too.
            Save();
        }

        /// <summary>
        /// Removes a Site from the list if it is a valid site
        /// </summary>
        public void RemoveSite(long siteId)
        {
            // A site is in use when any web-application instance has a SiteID entry equal to the
            // site id's decimal text, for example "3" for site 3.
            IEnumerable<IFeatureInstance> instances = from inst in GetWebApplicationInstances()
                                                      where inst.Data.ContainsKey(SiteIdKey)
                                                      && inst.Data[SiteIdKey] == siteId.ToString()
                                                      select inst;

            // The site list is left untouched when any such instance exists.
            if (instances.Any())
            {
                throw new SiteRemovalException(Resources.FrameworkControllerBase_RemoveSiteException_ServicesExist);
            }

            // Removing an id that is not configured is not an error; the properties below are
            // still cleared if the list is empty and Save still runs.
            Sites.RemoveAll(site => site.SiteId == siteId);

            // Once no site remains, the framework-wide host base URL and IIS site id properties no
            // longer describe a site and are removed.
            if (!Sites.Any())
            {
                RemoveFrameworkProperty(FrameworkHostBaseUrlPropertyKey);
                RemoveFrameworkProperty(FrameworkIisWebSiteIdPropertyKey);
            }
            Save();
        }

        /// <summary>
        /// Gets the <see cref="Site"/>, if the site can't be found null is returned.
        /// </summary>
        public Site GetSite(long siteId)
        {
            return Sites.FirstOrDefault(site => site.SiteId == siteId);
        }

        /// <summary>
        /// Gets the list of all supported sites.
        /// </summary>
        /// <returns>A list of all supported site's.</returns>
        public List<Site> GetSites()
        {
            // Returns the backing list itself, not a copy, so changes made by the caller alter
            // this controller's sites.
            return Sites;
        }

        public virtual ReadOnlyCollection<string> ReplicatedFolderNames
        {
            // AsReadOnly wraps the live list, so later additions and removals show through the
            // returned collection until Clear replaces the list.
            get { return ReplicatedFolders.AsReadOnly(); }
        }

        public ReadOnlyCollection<string> FrameworkPropertyNames
        {
            get { return new ReadOnlyCollection<string>(frameworkProperties.Keys.ToList()); }
        }

        public virtual void SetFrameworkProperty(string name, string value)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentOutOfRangeException("name");
            }
            // Setting an existing name overwrites its value; a null value is stored as given and
            // then reads back the same as a missing property.
            frameworkProperties[name] = value;
        }

        public virtual void RemoveFrameworkProperty(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentOutOfRangeException("name");
            }
            // Removing a name that is not present does nothing.
            if (frameworkProperties.ContainsKey(name))
            {
                frameworkProperties.Remove(name);
            }
        }

        public virtual string GetFrameworkProperty(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentOutOfRangeException("name");
            }

            string propertyValue;
            // Returns null for an unknown name rather than throwing, which IsMultipleTenancyMode
            // relies on.
            return frameworkProperties.TryGetValue(name, out propertyValue) ? propertyValue : null;
        }

        public virtual void InstallFeaturePackages(List<string> featurePackages, Action<int> notifyProgress = null)
        {
            // Progress is split into two steps per package, one for extraction and one for
            // installation; with one package each step is 100 / 2 = 50, so progress reports 50
            // after extracting and 100 after installing.
            var progressStep = 100 / (featurePackages.Count * 2); //2 = extract + install
            // The remainder of 100 divided by the step count is spread over the extraction phase:
            // while it is above zero, each extracted package adds one more step before reporting.
            var progressStepRemainder = 100 % (featurePackages.Count * 2);
            var progress = 0;

            var extractors = new Dictionary<FeatureClass, Extractor>();

            using (FrameworkTraceHelper.GetFileTracerWrapper("SortFeaturePackagesIntoInstallOrder", "FindDependency"))
            {
                // The features folder must exist before any class directory is created under it.
                DSRegistry.GetRegistry().Path.EnsureFeaturesPathExists();

                try
                {
                    //Extract all the requested feature packages
                    foreach (var package in featurePackages)
                    {
                        // A package whose file name without extension matches an installed class
                        // name, ignoring case, is skipped without extraction; with "Foo.zip" and a
                        // class named "foo" already installed, nothing is done for it.
                        var packageName = Path.GetFileNameWithoutExtension(new FileInfo(package).Name);

                        if (FeatureClasses.Any(cls => cls.Name.Equals(packageName, StringComparison.OrdinalIgnoreCase)))
                        {
                            continue;
                        }

                        //Sets the temporary directory and the package file name.
                        var extractor = new Extractor(package);
                        // Extraction reads the feature class from the package into the extractor's
                        // temporary directory; the extractor is kept so that folder can be moved
                        // later.
                        var extactedFeature = extractor.ExtractFeatureClass();

                        //Feature Toggle Reqd
                        FeatureToggleState state = new FeatureToggleState();

                        if (extactedFeature.Properties != null)
                        {
                            // A feature carrying a FeatureToggleName property is installed only
                            // while that toggle is enabled; a disabled feature is disposed and
                            // skipped silently here, whereas InstallFeatureClassFromFile throws
                            // instead.
                            var featurenameprop = extactedFeature.Properties.FirstOrDefault(prop => prop.Name.Equals("FeatureToggleName", StringComparison.OrdinalIgnoreCase));
                            if (featurenameprop != null)
                            {
                                if (!state.IsEnabled(featurenameprop.Value))
                                {
                                    extractor.Dispose();
                                    continue;
                                }
                            }
                        }

                        // The extracted class is the key that later finds its extractor, so the
                        // install loop below can reach its temporary folder and package file.
                        extractors.Add(extactedFeature, extractor);

                        if (notifyProgress != null)
                        {
                            if (progressStepRemainder > 0)
                            {
                                progress = progress + progressStep;
                                progressStepRemainder--;
                            }
                            progress = progress + progressStep;
                            notifyProgress(progress);
                        }
                    }

                    //All of the packages must be extracted before verification can take place.
                    //Order the RemoteServices nugets so installation happens leaf -> root so
                    //that dependencies are met. This is needed so that we can have a configuration
                    //nuget validate that the parent service exists
                    foreach (var class2Install in FeatureDependencyHelper.GetClassInstallOrder(extractors.Keys.ToList()))
                    {
                        // Verification runs before anything on disk changes for this class, so a
                        // duplicate or a missing dependency aborts the call while classes
                        // installed earlier in the loop stay installed.
                        VerifyFeatureClassForAdd(class2Install);

                        // Updates the Directory path
                        class2Install.DirectoryPath = Path.Combine(DSRegistry.GetRegistry().Path.FeaturesPath, class2Install.Name);
                        // The recorded package file name is taken from the extractor's package
                        // file rather than the path passed in.
                        class2Install.PackageFilename = Path.GetFileName(extractors[class2Install].PackageFile.FullName);

                        var extractTargetDirInfo = new DirectoryInfo(class2Install.DirectoryPath);
                        // An existing target folder is deleted when empty or moved aside to a
                        // backup name when not, so the move below always has a free destination.
                        VerifyDirectoryDoesNotExist(extractTargetDirInfo);

                        var extractFolderInfo = new DirectoryInfo(extractors[class2Install].TemporaryDirectory.FullName);
                        VerifyDirectoryExists(extractFolderInfo);

                        // The temporary extraction folder itself becomes the class folder; the
                        // move is retried because files in it may still be in use.
                        MoveFeatureInstallPathWithRetries(extractFolderInfo, extractTargetDirInfo);

                        // The class is installed from its final location, and only afterwards
                        // granted access and registered, so a failed Install leaves the class
                        // unregistered.
                        class2Install.Install(extractTargetDirInfo.FullName);

                        GrantAdminFolderAccess(extractTargetDirInfo.FullName);
                        //Registry is initialized in Install
                        AddClass(class2Install);

                        if (notifyProgress != null)
                        {
                            progress = progress + progressStep;
                            notifyProgress(progress);
                        }
                    }
                }
                finally
                {
                    //Delete temporary extraction directories
                    extractors.Values.ToList().ForEach(extractor => extractor.Dispose());

                    if (notifyProgress != null)
                    {
                        // The final report is always 100, even when installation failed part-way.
                        progress = 100;
                        notifyProgress(progress);
                    }
                }
            }
        }

        public virtual void InstallFeatureClassFromFile(string packageFilePath)
        {
            // The trace name uses the package file name without extension, for example
            // "InstallClass Foo" for "C:\pkg\Foo.zip".
            string trace = string.Format("InstallClass {0}", Path.GetFileNameWithoutExtension(packageFilePath));
            using (FrameworkTraceHelper.GetFileTracerWrapper(trace, "InstallClass"))
            {
                // The using block disposes the extractor on every exit, including when the toggle
                // check or verification throws.
                using (var extractor = new Extractor(packageFilePath))
                {
                    DSRegistry.GetRegistry().Path.EnsureFeaturesPathExists();

                    //Sets the temporary directory and the package file name.
                    var featureClass = extractor.ExtractFeatureClass();

                    //Feature Toggle Reqd
                    FeatureToggleState state = new FeatureToggleState();

                    if (featureClass.Properties != null)
                    {
                        var featurenameprop = featureClass.Properties.FirstOrDefault(prop => prop.Name.Equals("FeatureToggleName", StringComparison.OrdinalIgnoreCase));
                        if (featurenameprop != null)
                        {
                            // Unlike InstallFeaturePackages, a disabled toggle stops this
                            // single-package install with FeatureDisabledException.
                            if (!state.IsEnabled(featurenameprop.Value))
                            {
                                throw new FeatureDisabledException(string.Format(Resources.FeatureDisabled, featureClass.Name));
                            }
                        }
                    }

                    VerifyFeatureClassForAdd(featureClass);
                    //Updates the Directory path
                    featureClass.DirectoryPath = Path.Combine(DSRegistry.GetRegistry().Path.FeaturesPath, featureClass.Name);
                    // Here the recorded package name comes from the argument path, for example
                    // "Foo.zip" from "C:\pkg\Foo.zip".
                    featureClass.PackageFilename = Path.GetFileName(packageFilePath);

                    var extractTargetDirInfo = new DirectoryInfo(featureClass.DirectoryPath);
                    VerifyDirectoryDoesNotExist(extractTargetDirInfo);

                    var extractFolderInfo = new DirectoryInfo(extractor.TemporaryDirectory.FullName);
                    VerifyDirectoryExists(extractFolderInfo);
                    
                    // Same sequence as the batch install: verify, clear the target, confirm the
                    // temporary folder, move, install, grant access, then register.
                    MoveFeatureInstallPathWithRetries(extractFolderInfo, extractTargetDirInfo);

                    featureClass.Install(extractTargetDirInfo.FullName);

                    GrantAdminFolderAccess(extractTargetDirInfo.FullName);
                    //Registry is initialized in Install
                    AddClass(featureClass);
                }
            }
        }

        private static void MoveFeatureInstallPathWithRetries(DirectoryInfo source, DirectoryInfo destination, int retries = 5, int retryDelay = 100, int retryDelayMultiplier = 2)
        {
            // With the defaults the move is tried six times; the first five IOException failures
            // wait 100, 200, 400, 800 and 1600 milliseconds, and the sixth failure is rethrown.
            // Exceptions other than IOException end the method at once.
            for (int i = 0; i <= retries; i++) // allow 5 retries with delay after each.
            {
                try
                {
                    // DirectoryInfo.MoveTo renames the folder and fails if the destination already
                    // exists, which is why the target is cleared beforehand.
                    source.MoveTo(destination.FullName);
                }
                catch (IOException)
                {
                    if (i >= retries)
                    {
                        throw;
                    }
                    
                    TraceLine("[FrameworkControllerBase.InstallFeatureClassFromFile] Unable to move {0}, directory in use, Retrying.", source.FullName);
                    Thread.Sleep(retryDelay);
                    retryDelay *= retryDelayMultiplier;
                    continue; // retry
                }

                // Reached only after a successful move, ending the retry loop.
                break;
            }
        }

        public virtual bool TestFeatureClassDependancyFromFile(string packageFilePath)
        {
            string trace = string.Format("FindDependency {0}", Path.GetFileNameWithoutExtension(packageFilePath));
            using (FrameworkTraceHelper.GetFileTracerWrapper(trace, "FindDependency"))
            {
                using (var extractor = new Extractor(packageFilePath))
                {
                    // Only extraction and a dependency check take place; nothing is moved,
                    // installed or registered.
                    DSRegistry.GetRegistry().Path.EnsureFeaturesPathExists();

                    //Sets the temporary directory and the package file name.
                    var featureClass = extractor.ExtractFeatureClass();

                    //Verify If Feature Dependency Meets
                    try
                    {
                        // Returns true when the class's dependencies, including its parent, are
                        // satisfied by this controller's registered classes.
                        FeatureDependencyHelper.VerifyFeatureClassDependenciesWithParent(this, featureClass);
                        return true;
                    }
                    catch (ClassDependencyNotFoundException ex)
                    {
                        // Each missing dependency id is written on its own line of the trace, and
                        // false is returned instead of the exception; any other exception still
                        // propagates.
                        StringBuilder missingguid = new StringBuilder();
                        foreach (Guid dependency in ex.MissingDependencies)
                        {
                            missingguid.AppendLine(dependency.ToString());
                        }
                        TraceLine("Feature '{0}' has missing dependencies {1}", featureClass.Name, missingguid.ToString());

                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Grant Write permissions to Administrators for all newly created folders
        /// </summary>
        /// <param name="directory"></param>
        private static void GrantAdminFolderAccess(string directory)
        {
            var folder = new DirectoryInfo(directory);

            // The folder must already exist, as it does right after the install move.
            if (!folder.Exists)
            {
                Trace.WriteLine(string.Format("Folder not found to grant permission on: \"{0}\"", directory));
                throw new DirectoryNotFoundException(directory);
            }

            // InheritOnly with container and object inheritance gives the local Administrators
            // group full control over the files and subfolders below this folder, without adding
            // the rule to the folder itself.
            var accessRule = new FileSystemAccessRule(NTAccountExtensions.LocalAdministratorsGroup,
                                                          FileSystemRights.FullControl,
                                                          InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                                          PropagationFlags.InheritOnly,
                                                          AccessControlType.Allow);

            // The existing access control list is read, extended with the new rule and written
            // back, so current entries are kept.
            var folderSecurity = folder.GetAccessControl();
            folderSecurity.AddAccessRule(accessRule);
            folder.SetAccessControl(folderSecurity);
        }

        public virtual FeatureClass GetClass(Guid classId)
        {
            // An empty id throws, while an unknown id returns null; callers such as CanRemoveClass
            // turn that null into their own exception.
            if (classId == Guid.Empty)
            {
                throw new ArgumentNullException("classId");
            }

            if (!featureClasses.ContainsKey(classId))
            {
                return null;
            }
            return featureClasses[classId];
        }

        public virtual ReadOnlyCollection<FeatureClass> GetAllowedChildClasses(IFeatureInstance instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }
            if (instance.ClassType == Guid.Empty)
            {
                throw new ArgumentException("instance");
            }

            // Candidate children are the classes whose ParentType equals the class of the given
            // instance.
            var validClasses =
                featureClasses.Values.Where(featureClass => featureClass.ParentType == instance.ClassType).ToList();

            if (validClasses.Count > 0)
            {
                var maxedOutClasses = new List<FeatureClass>();
                foreach (var featureClass in validClasses)
                {
                    // Only a positive Multiplicity limits a class here; a class with Multiplicity
                    // 1 and one existing child under this instance is removed from the list, while
                    // zero or negative values never remove it.
                    if (featureClass.Multiplicity > 0)
                    {
                        var children = GetChildInstancesOfClass(instance, featureClass.Type);
                        if (children != null && children.Count >= featureClass.Multiplicity)
                            maxedOutClasses.Add(featureClass);
                    }
                }

                if (maxedOutClasses.Count > 0)
                {
                    foreach (var featureClass in maxedOutClasses)
                    {
                        validClasses.Remove(featureClass);
                    }
                }
            }

            return new ReadOnlyCollection<FeatureClass>(validClasses);
        }

        public virtual IEnumerable<Guid> BuildFeatureClassUninstallList()
        {
            // The uninstall order covers every registered class and is computed by
            // FeatureDependencyHelper.
            return FeatureDependencyHelper.GetClassUninstallOrder(FeatureClasses);
        }

        public virtual void UninstallFeatureClass(Guid classId)
        {
            string trace = string.Format("UninstallClass {0}", classId);
            using (FrameworkTraceHelper.GetFileTracerWrapper(trace, "UninstallClass"))
            {
                TraceLine("UninstallFeatureClass called for class id {0}", classId);
                // CanRemoveClass throws for every failing check rather than returning false, so
                // reaching the body means the class exists, has no instances and has no dependent
                // classes.
                if (CanRemoveClass(classId))
                {
                    Guid id = classId;
                    FeatureClass featureClass = GetClass(id);

                    TraceLine("Uninstalling class {0} ({1})", featureClass.Name, classId);

                    // Install assemblies of this class that are loaded in the current process
                    // would keep its files locked, so uninstall stops before any change is made.
                    IList<string> assemblies = featureClass.FindLoadedInstallUtilAssemblies();
                    if (!IsNullOrEmpty(assemblies))
                    {
                        const string step = "[FrameworkControllerBase.UninstallFeature] The following assemblies are in use so the feature cannot be uninstalled:";
                        TraceLine(step);
                        foreach (string assembly in assemblies)
                        {
                            TraceLine(assembly);
                        }
                        throw new CannotDeleteLoadedAssemblyException { Files = assemblies };
                    }
                    string deletePath = featureClass.DirectoryPath;
                    var directoryInfo = new DirectoryInfo(deletePath);
                    string fileName;
                    // All files must be openable exclusively before Uninstall runs; the first
                    // locked file is reported in the exception.
                    if (!FileUtilities.CanGetExclusiveAccess(directoryInfo, out fileName))
                        throw new CannotGetExclusiveAccessException { FolderName = directoryInfo.FullName, FileName = fileName };
                    // Uninstall runs while the files are still on disk; the folder is deleted only
                    // after it returns.
                    featureClass.Uninstall(deletePath);

                    TraceLine("[FrameworkControllerBase.UninstallFeature] Deleting feature directory: {0}", deletePath);
                    FileUtilities.DeleteWithRetry(directoryInfo);

                    TraceLine("[FrameworkControllerBase.UninstallFeature]Removing Feature Class: {0} ({1})", featureClass.Name, featureClass.Type);
                    // The class leaves the model and storage only after its folder is gone, so a
                    // failed delete leaves it registered.
                    featureClasses.Remove(featureClass.Type);
                    DeleteFromStorage(featureClass);

                    TraceLine("[FrameworkControllerBase.UninstallFeature] Completed successfully");
                }
            }
        }

        public virtual IFeatureInstance CreateInstance(FeatureClass featureClass, IFeatureInstance parent,
                                               InstanceProperties data)
        {
            // Each overload fills one missing argument: a new random id here, then isUpgrade false
            // in the next.
            return CreateInstance(featureClass, parent, data, Guid.NewGuid());
        }

        public virtual IFeatureInstance CreateInstance(FeatureClass featureClass, IFeatureInstance parent,
                                               InstanceProperties data, Guid id)
        {
            return CreateInstance(featureClass, parent, data, id, false);
        }

        public virtual IFeatureInstance CreateInstance(FeatureClass featureClass, IFeatureInstance parent,
            InstanceProperties data, Guid id, bool isUpgrade)
        {
            if (featureClass == null)
            {
                throw new ArgumentNullException("featureClass");
            }
            if (Guid.Empty == id)
            {
                throw new ArgumentException("id");
            }
            string trace = string.Format("CreateInstance {0}", featureClass.Name);
            using (FrameworkTraceHelper.GetFileTracerWrapper(trace, "CreateInstance"))
            {
                // A caller-supplied id already in use is rejected before any class code runs.
                if (GetInstance(id) != null)
                {
                    throw new FeatureInstanceCreationException(String.Format(Resources.IdAlreadyExistsError, id));
                }
                // The multiplicity check counts existing children of this class under the same
                // parent, or root instances when parent is null.
                if (!GetInstanceMultipleAllowed(featureClass, parent))
                {
                    throw new MaximumInstanceMultiplicityReachedException();
                }

                // Instance-level dependencies are checked against the parent, and all missing ones
                // are reported together.
                var missing = FeatureDependencyHelper.GetMissingInstanceDependencies(featureClass, parent);
                if (!IsNullOrEmpty(missing))
                {
                    throw new FeatureInstanceDependencyNotFoundException(featureClass.Type, missing);
                }

                IFeatureInstance instance = featureClass.CreateInstance(parent, data, id);
                // The class creates the instance object, and DeployInstance deploys it and only
                // then records it.
                return DeployInstance(parent, data, instance, isUpgrade);
            }
        }

        public virtual IEnumerable<Guid> FindRootInstances()
        {
            // Root instances are those whose ParentInstance is the empty guid; the result is a
            // list built at call time.
            return FeatureInstances.Where(x => x.ParentInstance.Equals(Guid.Empty)).Select(x => x.Id).ToList();
        }

        public virtual IFeatureInstance GetInstance(Guid instanceId)
        {
            // An empty id is treated as a missing argument, while an unknown id returns null.
            if (instanceId == Guid.Empty)
            {
                throw new ArgumentNullException("instanceId");
            }
            if (!featureInstances.ContainsKey(instanceId))
            {
                return null;
            }
            return featureInstances[instanceId];
        }

        public virtual IFeatureInstance GetInstance(string instanceName)
        {
            if (instanceName == string.Empty)
            {
                throw new ArgumentNullException("instanceName");
            }

            // Matches the instance name read-only entry exactly, case included; when several share
            // a name the first in enumeration order is returned.
            var instances =
                featureInstances.Values.Where(
                    instance => instance.ReadOnlyData[ReadOnlyDataInstanceNameKey] == instanceName).ToList();
            return instances.Count > 0 ? instances[0] : null;
        }

        public virtual ReadOnlyCollection<IFeatureInstance> GetChildInstances(IFeatureInstance parentInstance)
        {
            // A null parent selects root instances, whose ParentInstance is the empty guid.
            Guid parentId = parentInstance == null ? Guid.Empty : parentInstance.Id;
            return
                new ReadOnlyCollection<IFeatureInstance>(
                    featureInstances.Values.Where(instance => instance.ParentInstance == parentId).ToList()
                    );
        }


        public virtual ReadOnlyCollection<IFeatureInstance> GetInstancesOfClass(Guid classId)
        {
            if (classId == Guid.Empty)
            {
                throw new ArgumentNullException("classId");
            }

            return
                new ReadOnlyCollection<IFeatureInstance>(
                    featureInstances.Values.Where(instance => instance.ClassType == classId).ToList());
        }

        public virtual ReadOnlyCollection<IFeatureInstance> GetChildInstancesOfClass(IFeatureInstance parentInstance, Guid classType)
        {
            if (classType == Guid.Empty)
            {
                throw new ArgumentException("classType");
            }

            // As in GetChildInstances, a null parent means root level, which is how multiplicity
            // is counted for root instances.
            Guid parentId = parentInstance == null ? Guid.Empty : parentInstance.Id;
            return
                new ReadOnlyCollection<IFeatureInstance>(
                    featureInstances.Values.Where(
                        instance => instance.ParentInstance == parentId && instance.ClassType == classType).ToList()
                    );
        }

        public virtual ReadOnlyCollection<IFeatureInstance> GetDescendentInstances(IFeatureInstance parentInstance)
        {
            // Every descendant matches, so all instances below the parent are returned, children
            // before their own children.
            return GetDescendentInstances(parentInstance,
                                             featureInstance => true);
        }

        public virtual ReadOnlyCollection<IFeatureInstance> GetDescendentInstancesOfClass(IFeatureInstance parentInstance,
                                                                                  Guid classType)
        {
            // Only the class filter applies; descendants of other classes are still searched
            // through, so matching grandchildren below them are found.
            Predicate<IFeatureInstance> searchPredicate = featureInstance => featureInstance.ClassType == classType;
            return GetDescendentInstances(parentInstance, searchPredicate);
        }

        public virtual IFeatureInstance GetRootParentInstance(IFeatureInstance instance)
        {
            IFeatureInstance parentInstance = instance;
            // Climbs ParentInstance links until an instance with no parent is reached; an instance
            // that is itself a root is returned unchanged.
            while (!parentInstance.ParentInstance.Equals(Guid.Empty))
            {
                parentInstance = GetInstance(parentInstance.ParentInstance);
            }
            return parentInstance;
        }

        public virtual ReadOnlyCollection<IFeatureInstance> GetWindowsServiceInstances()
        {
            // Windows-service instances are picked by the IsWindowsService extension on each
            // instance.
            return new ReadOnlyCollection<IFeatureInstance>(FeatureInstances.Where(IsWindowsServiceInstance).ToList());
        }

        private static bool IsWindowsServiceInstance(IFeatureInstance instance)
        {
            return instance.IsWindowsService();
        }

        public virtual List<IFeatureInstance> GetWebApplicationInstances()
        {
            // Returns a new list that callers such as RemoveSite can filter freely.
            return FeatureInstances.Where(IsWebApplicationInstance).ToList();
        }

        private static bool IsWebApplicationInstance(IFeatureInstance instance)
        {
            return instance.IsWebApplication();
        }


        public virtual void DeleteAllInstances()
        {
            DeleteAllInstances(false);
        }

        public virtual void DeleteAllInstances(bool isUpgrade)
        {
            // The trace reads "with upgrade behavior" or "with no upgrade behavior" depending on
            // the flag.
            TraceLine("Remove all features {0} upgrade behavior", isUpgrade ? "with" : "with no");
            // Much of what happens in DeleteAllInstances is unsafe unless RalveVan IIS services are also stopped.
            var instanceOrWebsiteSafeList = FeatureDependencyHelper.GetInstanceDeletionOrder(this);

            //Windows service and IIS instances that DeleteInstance will try to stop that are needed for safe action when this action is running.
            ServiceTemporaryStopper.StopServiceSettings[] blockerAndSafeServices =
                new[] { W3CLoggingServiceName, WWWPublishingServiceName, WindowsProcessActivationServiceName }.Select(svc => new ServiceTemporaryStopper.StopServiceSettings(svc, disable: true))
                    .Concat(ServiceTemporaryStopper.BlockingServicesSafeForXd).ToArray();

            // The same trace delegate is passed for both of the stopper's message channels.
            Action<string> traceAction = msg => TraceLine(msg);
            // The stopper is disposed when the block ends, whether deletion finished or threw.
            using (var serviceBlocker = new ServiceTemporaryStopper(blockerAndSafeServices, traceAction, traceAction))
            {
                try
                {
                    //Because of the way we handle dependencies, this will only delete the leaf nodes.  Unless we ever
                    //support multiparent features, we can just keep deleting the leaf nodes to remove the entire tree.
                    foreach (var instanceId in instanceOrWebsiteSafeList)
                    {
                        TraceLine(String.Format("Removing feature instance {0}", instanceId));

                        // The upgrade flag is passed through to each Retract, unlike
                        // DeleteInstance, which always passes false.
                        DeleteLeafInstance(GetInstance(instanceId), isUpgrade);
                    }
                }
                catch (Exception ex)
                {
                    // The exception is traced and rethrown unchanged; instances deleted before the
                    // failure stay deleted.
                    TraceLine("[FrameworkControllerBase::DeleteAllInstances] Exception deleting instances, {0}", ex);
                    throw;
                }
            }
        }

        public virtual void DeleteInstance(Guid instanceId, bool recursive)
        {
            string trace = string.Format("DeleteInstance {0}", instanceId);
            using (FrameworkTraceHelper.GetFileTracerWrapper(trace, "DeleteInstance"))
            {
                TraceLine("DeleteInstance starts for instance id {0} with recursive: {1}", instanceId, recursive);

                // The check comes after the tracer is opened, so even a rejected empty id is
                // traced.
                if (instanceId == Guid.Empty)
                {
                    throw new ArgumentNullException("instanceId");
                }

                IFeatureInstance toBeDeleted = GetInstance(instanceId);
                if (toBeDeleted == null)
                {
                    throw new FeatureInstanceNotFoundException(instanceId);
                }
                TraceLine("DeleteInstance: toBeDeleted instance type is {0}", toBeDeleted.GetType().AssemblyQualifiedName);
                // The instance's class must still be registered, otherwise deletion stops before
                // anything is retracted.
                FeatureClass featureClass = GetClass(toBeDeleted.ClassType);
                if (featureClass == null)
                {
                    throw new FeatureClassNotFoundException { FeatureId = toBeDeleted.ClassType };
                }
                TraceLine("DeleteInstance toBeDeleted feature class is {0} ({1})", featureClass.Name, featureClass.Type);

                // The helper returns the ids to delete in a leaf-first order, including
                // descendants when recursive is true.
                IList<Guid> instances = FeatureDependencyHelper.GetInstanceDeletionOrder(this, toBeDeleted.Id, recursive);
                foreach (Guid guid in instances)
                {
                    // Each id is looked up again at its turn and retracted without upgrade
                    // behaviour.
                    DeleteLeafInstance(GetInstance(guid), false);
                }        
        
                TraceLine("DeleteInstance removed feature with instance id: {0} ", instanceId);
            }
        }

        #endregion

        public virtual void AddClass(FeatureClass featureClass)
        {
            if (featureClass == null)
            {
                throw new ArgumentNullException("featureClass");
            }
            if (featureClasses.ContainsKey(featureClass.Type))
            {
                throw new ClassAlreadyAddedException(featureClass.Type);
            }
            // The install paths set DirectoryPath before calling this method, so a class without
            // one is refused.
            if (string.IsNullOrEmpty(featureClass.DirectoryPath))
            {
                throw new ArgumentException("featureClass.DirectoryPath");
            }
            IList<FeatureDependency> dependencies = FeatureDependencyHelper.GetDependencies(featureClass);
            // Every class dependency must already be registered; all missing class ids are
            // reported together.
            IList<Guid> missing = FeatureDependencyHelper.GetMissingClasses(this, dependencies);
            if (!IsNullOrEmpty(missing))
            {
                throw new ClassDependencyNotFoundException(featureClass.Type, missing);
            }

            featureClasses.Add(featureClass.Type, featureClass);
            // The class gets a back-reference to this controller only once it is accepted.
            featureClass.FrameworkController = this;
            CreateInStorage(featureClass);
        }

        public virtual void RemoveClass(Guid classType)
        {
            // Unlike UninstallFeatureClass, this removes the class from the model and storage
            // without running Uninstall or deleting its folder.
            if (CanRemoveClass(classType))
            {
                FeatureClass featureClass = GetClass(classType);
                featureClasses.Remove(classType);
                DeleteFromStorage(featureClass);
            }
        }

        protected virtual bool CanRemoveClass(Guid classId)
        {
            if (classId == Guid.Empty)
            {
                throw new ArgumentException("classId");
            }
            FeatureClass featureClass = GetClass(classId);
            if (featureClass == null)
            {
                // An unknown id throws here instead of returning false, so callers never see
                // false.
                throw new FeatureClassNotFoundException();
            }
            // A class with any instance cannot be removed; the instances must be deleted first.
            if (!IsNullOrEmpty(GetInstancesOfClass(classId)))
            {
                throw new InstancesOfClassExistException(classId);
            }
            // Only direct dependents are checked, and all of them are traced and listed in the
            // exception.
            IList<FeatureClass> dependents = FeatureDependencyHelper.GetDirectClassDependents(this, classId);
            if (!IsNullOrEmpty(dependents))
            {
                const string step = "[FrameworkControllerBase.UninstallFeature] Cannot uninstall feature. The following features are dependent upon it:";
                TraceLine(step);
                foreach (FeatureClass dependent in dependents)
                {
                    TraceLine(" {0}, {1}", dependent.Name, dependent.Type);
                }
                throw new FeatureDependenciesExistException(dependents.Select(x => x.Type));
            }
            return true;
        }

        private bool GetInstanceMultipleAllowed(FeatureClass featureClass, IFeatureInstance parent)
        {
            // A negative Multiplicity means no limit; otherwise the number of existing children
            // must stay below it, so Multiplicity 2 with two children refuses a third, and
            // Multiplicity 0 refuses every instance.
            if (featureClass.Multiplicity < 0)
            {
                return true;
            }
            IList<IFeatureInstance> childInstances = GetChildInstancesOfClass(parent, featureClass.Type);
            return childInstances != null && childInstances.Count < featureClass.Multiplicity;
        }

        private IFeatureInstance DeployInstance(IFeatureInstance parent, InstanceProperties data, IFeatureInstance instance, bool isUpgrade)
        {
            // Extra dependencies are attached to the instance before it deploys.
            FeatureDependencyHelper.BuildAdditionalInstanceDependencies(instance);

            instance.Deploy(parent, data, isUpgrade);

            // The instance is recorded in memory and in storage only after Deploy returns, so a
            // failed deploy leaves no entry behind.
            featureInstances.Add(instance.Id, instance);
            CreateInStorage(instance);
            return instance;
        }
        
        private void DeleteLeafInstance(IFeatureInstance instance, bool isUpgrade)
        {
            TraceLine(string.Format("DeleteLeafInstance: id:{0}, Deployed: {1}, isUpgrade: {2}", instance.Id, instance.IsDeployed, isUpgrade));
            // Retract runs first; if it throws, the instance stays both in the dictionary and in
            // storage.
            instance.Retract(isUpgrade);

            featureInstances.Remove(instance.Id);
            DeleteFromStorage(instance);

            TraceLine("DeleteLeafInstance: removed feature instance with id: {0} ", instance.Id);
        }


        private ReadOnlyCollection<IFeatureInstance> GetDescendentInstances(IFeatureInstance parentInstance,
                                                        Predicate<IFeatureInstance> test)
        {
            var descendentInstances = new List<IFeatureInstance>();
            // The accumulator is filled depth-first from the parent's children; the parent itself
            // is never included, and a null parent starts from the root instances.
            FindDescendents(parentInstance, test, descendentInstances);
            return new ReadOnlyCollection<IFeatureInstance>(descendentInstances);
        }

        private void FindDescendents(IFeatureInstance instance, Predicate<IFeatureInstance> predicate,
                                     ICollection<IFeatureInstance> accumulator)
        {
            IEnumerable<IFeatureInstance> children = GetChildInstances(instance);
            if (children != null)
            {
                foreach (IFeatureInstance child in children)
                {
                    if (predicate(child))
                    {
                        accumulator.Add(child);
                    }
                    // Recursion continues below every child, not just matching ones, so the filter
                    // affects only what is collected.
                    FindDescendents(child, predicate, accumulator);
                }
            }
        }

        protected void VerifyFeatureClassForAdd(FeatureClass featureClass)
        {
            if (featureClass == null)
            {
                throw new ArgumentNullException("featureClass");
            }

            TraceLine("[FrameworkControllerBase.VerifyFeatureClassForAdd] Checking that the feature can be added...");

            // A class with the same Type already registered reports
            // FeatureAlreadyInstalledException here, before AddClass would report
            // ClassAlreadyAddedException.
            if (featureClasses.Keys.Contains(featureClass.Type))
            {
                TraceLine("[FrameworkControllerBase.VerifyFeatureClassForAdd] A Feature class already exists for type: {0}", featureClass.Type);
                throw new FeatureAlreadyInstalledException();
            }

            // Dependency verification throws on failure, so reaching the trace below means the
            // class may be added.
            FeatureDependencyHelper.VerifyFeatureClassDependencies(this, featureClass);
            TraceLine("[FrameworkControllerBase.VerifyFeatureClassForAdd] The feature can be added.");
        }

        private static void VerifyDirectoryExists(DirectoryInfo directory)
        {
            if (!directory.Exists)
            {
                TraceLine("[FrameworkControllerBase.VerifyDirectoryExists] Directory {0} does not exist", directory.FullName);
                throw new DirectoryNotFoundException();
            }
        }

        private static void VerifyDirectoryDoesNotExist(DirectoryInfo directory)
        {
            // An existing target folder is cleared rather than refused: an empty one is deleted, a
            // non-empty one is moved aside.
            if (directory.Exists)
            {
                //Because we no longer delete the unicode msi after install, we can assume that we should wipe out the old feature
                //directory and replace it.
                TraceLine("[FrameworkControllerBase.VerifyDirectoryDoesNotExist] Directory {0} already exists, attempting to recreate", directory.FullName);
                
                if (!FileUtilities.IsEmpty(directory))
                {
                    //Directory is not empty, so take the easy way out, back it up and move on.
                    //Backup the folder in the parent of the existing folder, just so that we don't need to care about whether there is sufficient disk space for the "copy" operation
                    var parent = directory.Parent;
                    // The backup is created beside the existing folder through a rename, so no
                    // copy and no extra disk space are needed.
                    if (parent != null)
                    {
                        try
                        {
                            DirectoryInfo directoryInfo = new DirectoryInfo(directory.FullName);
                            // The backup name joins the folder name, "_backup_", the folder's
                            // creation time in dd_MM_yyyy_H_mm_ss form and a new guid, so repeated
                            // backups of the same folder never collide.
                            string backupDirName = GetBackupPathDestDirName(directoryInfo);
                            TraceLine("[FrameworkControllerBase.VerifyDirectoryDoesNotExist] Directory {0} not empty, attempting to backup for resuse to {1}", directoryInfo.FullName, backupDirName);
                            directoryInfo.MoveTo(backupDirName);
                            TraceLine("[FrameworkControllerBase.VerifyDirectoryDoesNotExist] Directory {0} moved to {1}", directoryInfo.FullName, backupDirName);
                        }
                        catch (Exception)
                        {
                            // Any failure to move, such as a locked file, is reported as
                            // DirectoryAlreadyExistsException naming the original folder.
                            TraceLine("[FrameworkControllerBase.VerifyDirectoryDoesNotExist] Directory {0} is not empty, cannot delete", directory.FullName);
                            throw new DirectoryAlreadyExistsException { DirectoryName = directory.FullName };
                        }
                    }
                    else
                    {
                        // A non-empty folder with no parent cannot be backed up beside itself.
                        throw new DirectoryNotFoundException(directory.FullName);
                    }
                }
                else
                {
                    // DirectoryInfo.Delete without recursion is enough here because the folder was
                    // found empty.
                    directory.Delete();
                    TraceLine("[FrameworkControllerBase.VerifyDirectoryDoesNotExist] Directory {0} deleted", directory.FullName);
                }
            }
        }

        private static bool IsNullOrEmpty<T>(ICollection<T> collection)
        {
            // Treats null the same as an empty collection, since several lookups may return
            // either.
            return collection == null || collection.Count == 0;
        }

        private static string GetBackupPathDestDirName(DirectoryInfo existingDirectory)
        {
            var parent = existingDirectory.Parent;

            if (parent != null)
            {
                // The time pattern uses a 24-hour hour without padding and a unique guid suffix,
                // so the name never clashes with an earlier backup.
                return Path.Combine(parent.FullName, string.Format("{0}_backup_{1}_{2}", existingDirectory.Name, existingDirectory.CreationTime.ToString("dd_MM_yyyy_H_mm_ss"), Guid.NewGuid()));
            }

            throw new DirectoryNotFoundException(existingDirectory.FullName);
        }

        protected static void TraceLine([Localizable(false)] string formatter, params object[] args)
        {
            // The text goes through string.Format even when no arguments are passed, so a literal
            // brace in formatter must be doubled.
            Trace.WriteLine(string.Format(formatter, args));
        }
    }
}
