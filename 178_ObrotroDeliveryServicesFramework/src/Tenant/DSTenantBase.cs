/*
 * Base class for the tenant cmdlets, holding the noun constants their Cmdlet attributes use. The
 * cmdlet name is that verb plus one of these nouns, such as Add-DSTenant.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Tenant
{
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Diagnostics.Attributes;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Framework.Interfaces;
    using Obrotro.DeliveryServices.Framework.Tenant;

    /// <summary>
    /// Base class for tenant operations.
    /// </summary>
    public abstract class DSTenantBase : DSCmdletBase
    {
        protected const string TenantNoun = "DSTenant";
        protected const string TenantCertificateOwnershipNoun = "DSTenantCertificateOwnership";
        /// <summary>
        /// SetDSMultiTenancyMode uses this noun, so its cmdlet name is Set-DSMultipleTenancyMode
        /// rather than the class name.
        /// </summary>
        protected const string MultiTenantNoun = "DSMultipleTenancyMode";
    }
}
