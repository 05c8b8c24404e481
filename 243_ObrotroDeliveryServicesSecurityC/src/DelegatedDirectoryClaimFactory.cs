namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Server
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using Obrotro.DeliveryServices.Security.Authorization.Abstractions;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Configuration;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Diagnostics;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Server.Counters;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Server.Diagnostics;
    using Obrotro.DeliveryServices.Security.Claims.Xml;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
    using Obrotro.DeliveryServices.Wcf.Configuration;
    using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;

    /// <summary>
    /// A WCF Service to create a Directory Claim .
    /// </summary>
    [ServiceBehavior(UseSynchronizationContext = false, InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class DelegatedDirectoryClaimFactory : IDelegatedDirectoryClaimFactory, IWcfServiceControl
    {
        /// <summary>
        /// The name which identifies the Claims.Specializations.Directory.Server endpoint settings.
        /// </summary>
        public const string ServiceSettingsName = "directoryClaimFactory";

        /// <summary>
        /// Stays null until OnServiceHostCreated runs with Settings.Enabled true; Authorize passes
        /// it to DemandAuthorizationObject before any use, so a disabled endpoint has no access
        /// role to demand.
        /// </summary>
        protected Authorizer AccessRole { get; set; }

        /// <summary>
        /// Built once in the constructor and shared by all calls, since the service is a single
        /// instance with concurrent calls allowed.
        /// </summary>
        protected DirectoryClaimFactory Factory { get; set; }

        /// <summary>
        /// Also shared across concurrent calls; it serves the group-collecting operation.
        /// </summary>
        protected DomainAttributeAndGroupClaimFactory FactoryForAllUserGroups { get; set; }

        /// <summary>
        /// Set from the named entry in the constructor, and may be replaced later by OnCreated.
        /// </summary>
        public ServiceControlSettings Settings { get; protected set; }

        /// <summary>
        /// Initializes a new instance of the DelegatedDirectoryClaimFactory class.
        /// </summary>
        /// <param name="factorySettings">Specializations.Directory factory settings</param>
        /// <param name="serviceControlsSettings">Wcf service settings.</param>
        public DelegatedDirectoryClaimFactory(DirectoryClaimFactorySettings factorySettings, IEnumerable<ServiceControlSettings> serviceControlsSettings)
        {
            // A null list is rejected here because the lookup below would otherwise fail with a
            // less clear exception.
            if (serviceControlsSettings == null)
            {
                throw new ArgumentNullException("serviceControlsSettings");
            }

            // Matching is ordinal and case-sensitive on "directoryClaimFactory"; the first match
            // wins if names repeat, and an entry with a null Name throws here.
            var settings = System.Linq.Enumerable.FirstOrDefault(serviceControlsSettings, s => s.Name.Equals(ServiceSettingsName));
            if (settings == null)
            {
                // A list with no entry of that name is treated as an out-of-range argument rather
                // than returning a half-built service.
                throw new ArgumentOutOfRangeException("serviceControlsSettings");
            }

            Settings = settings;

            Factory = new DirectoryClaimFactory(factorySettings);

            FactoryForAllUserGroups = new DomainAttributeAndGroupClaimFactory(factorySettings);
        }

        /// <summary>
        /// Runs at the start of every operation, before any directory work, so unauthorised callers
        /// never reach the factories.
        /// </summary>
        protected virtual void Authorize()
        {
            AuthorizationManagerBase.DemandAuthorizationObject(AccessRole);
            // The access role must be checked before use; AccessRole.Demand is called only after
            // that step.
            AccessRole.Demand();
            // Factory is set in the constructor, so this guards only against a subclass clearing
            // it.
            if (Factory == null)
            {
                throw new InvalidOperationException();
            }
        }

        #region Implementation of IWcfServiceControl

        /// <summary>
        /// Implementation of service control OnCreated interface method.
        /// </summary>
        /// <param name="serviceControlSettings">Service control settings.</param>
        public virtual void OnCreated(ServiceControlSettings serviceControlSettings)
        {
            DirectoryClaimTracer.Tracer.WriteVerbose("DelegatedDirectoryClaimFactory.OnCreated");
            // A null argument keeps the settings chosen in the constructor.
            if (serviceControlSettings == null)
            {
                return;
            }

            Settings = serviceControlSettings;
        }

        public virtual void OnStopping()
        {
            DirectoryClaimTracer.Tracer.WriteVerbose("DelegatedDirectoryClaimFactory.OnStopping");
        }

        /// <summary>
        /// Implementation of service control OnServiceHostCreated interface method.
        /// </summary>
        /// <param name="host">Service host.</param>
        [System.ComponentModel.Localizable(false)]
        public virtual void OnServiceHostCreated(ServiceHost host)
        {
            // The endpoint is added even when disabled; only the access role depends on Enabled.
            DirectoryClaimTracer.Tracer.WriteVerbose(@"DelegatedDirectoryClaimFactory.OnServiceHostCreated: WCF service is{0} enabled", Settings.Enabled ? string.Empty : @" not");
            host.AddServiceEndpoint(typeof(IDelegatedDirectoryClaimFactory), Settings.Endpoint.GetBinding(), Settings.Endpoint.Uri);
            
            // Fault messages sent to callers carry no exception details.
            host.IncludeExceptionDetailInFaults(false);

            host.ApplyThrottling(Settings.Endpoint.ThrottlingSettings);

            // When disabled, AccessRole stays null, so every later call is refused at Authorize.
            if (Settings.Enabled)
            {
                DirectoryClaimTracer.Tracer.WriteVerbose("DelegatedDirectoryClaimFactory.OnServiceHostCreated: Creating Access Role");
                AccessRole = new Authorizer(Settings.Endpoint, "allowFactoryAccess");
            }
        }

        #endregion

        #region Implementation of IDelegatedDirectoryClaimFactory

        /// <summary>
        /// Create a DirectoryClaim object for the Security Identifier specified.
        /// In the directory the ObrotroAttributePackSettings.UserCategoryName ObrotroAttributePackSettings.UserClassName User Principal will be used with security identifier to create the LDAP query.
        /// </summary>
        /// <param name="userSecurityIdentifier">Security Identifier of the User in the directory.</param>
        /// <param name="issuer">Issuer of the claim.</param>
        /// <param name="original">Original issue of the of way the claim is created.</param>
        /// <param name="requiredProperties">Active directory user properties to serialize.</param>
        /// <returns>A DirectoryClaimData object if a user with the security identifier could be found in the directory.</returns>
        public Claim CreateDirectoryClaim(string userSecurityIdentifier, string issuer, string original, IEnumerable<string> requiredProperties)
        {
            // Authorisation runs outside the try block, so a refusal reaches the caller as an
            // exception instead of the null returned for factory failures.
            Authorize();

            // The counter is disposed on every path, including the null return after a failure.
            using (new DelegatedDirectoryClaimCounter())
            {
                try
                {
                    DirectoryClaimTracer.Tracer.WriteVerbose("Delegated Directory Claim Factory, attempting to create a claim...");

                    var claim = Factory.CreateDirectoryClaim(userSecurityIdentifier, issuer, original, requiredProperties);
                    // If the factory returns null, the null is still wrapped here.
                    return new Claim(claim);
                }
                catch (Exception exception)
                {
                    DirectoryClaimLogger.FactoryThrewException(userSecurityIdentifier, exception);
                    // Any failure in the lookup is logged against the SID and turned into a null
                    // result, so callers cannot tell a missing user from a directory error.
                    return null;
                }
            }
        }

        /// <summary>
        /// Create a DirectoryClaim object for the Security Identifier specified.
        /// In the directory the ObrotroAttributePackSettings.UserCategoryName ObrotroAttributePackSettings.UserClassName User Principal will be used with security identifier to create the LDAP query.
        /// The DirectoryClaim created will include all of the user's groups in the searched domain including domain and universal groups.
        /// The generated claim will include domain attributes for the required properties, and additionally will include groups, requesting the 'memberOf' property will not have affect.
        /// </summary>
        /// <param name="userSecurityIdentifier">Security Identifier of the User in the directory.</param>
        /// <param name="issuer">Issuer of the claim.</param>
        /// <param name="original">Original issue of the of way the claim is created.</param>
        /// <param name="requiredProperties">Active directory user properties to serialize.</param>
        /// <param name="searchGC">Indicates if the search should include the global catalog</param>
        /// <returns>A DirectoryClaimData object if a user with the security identifier could be found in the directory.</returns>
        public Claim CreateDirectoryClaimForAllUserGroups(string userSecurityIdentifier, string userDomain, string issuer, string original, IEnumerable<string> requiredProperties, bool searchGC)
        {
            // Same order as CreateDirectoryClaim: authorise first, then count, then catch and log
            // failures as a null result.
            Authorize();

            using (new DelegatedDirectoryClaimCounter())
            {
                try
                {
                    DirectoryClaimTracer.Tracer.WriteVerbose("Delegated Directory Claim Factory, attempting to create a claim getting all of the user's groups...");

                    var claim = FactoryForAllUserGroups.CreateDirectoryClaimForAllUserGroups(userSecurityIdentifier, userDomain, issuer, original, requiredProperties, searchGC);
                    return new Claim(claim);
                }
                catch (Exception exception)
                {
                    DirectoryClaimLogger.FactoryThrewException(userSecurityIdentifier, exception);
                    // Exceptions rethrown by the inner factory, including global catalog thread
                    // failures, end here as null.
                    return null;
                }
            }
        }

        #endregion
    }
}
