namespace Obrotro.StoreFront.Model.Authentication
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.ComponentModel;
    using System.Linq;
    
    using Obrotro.StoreFront.Model.Common;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFront.Model.TokenManagement;
    using Obrotro.StoreFrontConfiguration.Interfaces;
    using Obrotro.StoreFrontConfiguration.Manager;
    using Obrotro.StoreFrontConfiguration.Model;
            
    /// <summary>
    /// The StoreFront Authentication service in .NET class form.
    /// </summary>
    [Description("A .NET class representing the configuration of a StoreFront Authentication service")]
    public class AuthenticationService : StoreFrontWebService
    {
        /// <summary>
        /// Token managers are found by an exact, case-sensitive match on DisplayName. These strings
        /// must match the configured names character for character.
        /// </summary>
        private const string tokenProducerServiceDisplayName = "Authentication Token Producer";
        private const string tokenValidationServiceDisplayName = "Default Token Validation Service";

        /// <summary>
        /// Holds the mapping between Configuration section definitions and .NET model classes
        /// </summary>
        private static readonly ConfigObjectManagerMap ManagerMap = new ConfigObjectManagerMap(null, null, new HashSet<string> { "obrotro.deliveryservices/wing/authentication" })
                                                                     {
                                                                        {
                                                                            // Sections that bind to a single property are listed
                                                                            // by name. ProtocolPopulator and ProtocolSaver
                                                                            // handle the per-protocol settings sections instead,
                                                                            // keyed by section name.
                                                                            string.Empty, new ConfigObjectManagerMapItem(ProtocolPopulator, 
                                                                            ProtocolSaver) 
                                                                        },
                                                                        {
                                                                            "authenticationService", new PropertyConfigObjectManagerMapItem<AuthenticationService, Authentication>(x => x.Authentication)
                                                                        },
                                                                        {
                                                                            "authentication", new PropertyConfigObjectManagerMapItem<AuthenticationService, AuthenticationOptions>(x => x.AuthenticationOptions)
                                                                        },
                                                                        {
                                                                            "pnaProtocolAuthentication", new PropertyConfigObjectManagerMapItem<AuthenticationService, PnaAuthentication>(x => x.PnaAuthentication)
                                                                        },
                                                                        {
                                                                            "farmsets", new PropertyConfigObjectManagerMapItem<AuthenticationService, FarmsConfiguration>(x => x.FarmsConfiguration)
                                                                        }
                                                                     };

        private static void ProtocolPopulator(object configObject, IConfigManagementSection section)
        {
            var authService = (AuthenticationService)configObject;

            // Only sections that implement IAuthenticationSettingsSection are kept. Any other
            // section passed here is ignored.
            if (section is IAuthenticationSettingsSection)
            {
                // Stored under the section's name, which ProtocolSaver later uses to look the
                // settings up again.
                authService.AuthenticationSettings.Add(section.SectionName, (IAuthenticationSettingsObject)((IConfigManagement)section).Get());
            }
        }

        private static void ProtocolSaver(object configObject, IConfigManagementSection section)
        {
            var authService = (AuthenticationService)configObject;

            // AuthenticationSettings must hold an entry for every such section being saved, under
            // the same section name used when loading.
            if (section is IAuthenticationSettingsSection)
            {
                ((IConfigManagement)section).Set(authService.AuthenticationSettings[section.SectionName]);
            }
        }

        /// <summary>
        /// Initializes a new instance of the Authentication Service class.
        /// </summary>
        /// <param name="siteId">
        /// The site id.
        /// </param>
        /// <param name="virtualPath">
        /// The virtual path.
        /// </param>
        /// <param name="friendlyName">
        /// The friendly name.
        /// </param>
        /// <param name="configuration">
        /// The configuration.
        /// </param>
        /// <param name="populate">
        /// True if the object is to be populated from configuration
        /// </param>
        /// <param name="tenantId">
        /// The tenant Id.
        /// </param>
        /// <param name="featureInstanceId">
        /// The feature Instance Id.
        /// </param>
        /// <param name="featureData">
        /// The user interface data.
        /// </param>
        public AuthenticationService(long siteId, string virtualPath, string friendlyName, Configuration configuration, Guid tenantId, Guid featureInstanceId, Dictionary<string, string> featureData, bool populate = true)
            : base(siteId, virtualPath, friendlyName, configuration, tenantId, featureInstanceId, featureData, true)
        {
            // Every settings object exists before population, so the populate callbacks and
            // property setters write into non-null objects.
            Initialize();

            if (populate)
            {
                new ConfigObjectManager(ManagerMap).PopulateObjects(configuration, this);
                // Initialize replaced FeatureData with an empty dictionary, so the given data is
                // restored after loading. With populate false it stays empty.
                FeatureData = featureData;
            }
        }

        /// <summary>
        /// Initializes a new instance of the Authentication Service class.
        /// </summary>
        /// <param name="siteId">
        /// The site id.
        /// </param>
        /// <param name="virtualPath">
        /// The virtual path.
        /// </param>
        /// <param name="friendlyName">
        /// The friendly name.
        /// </param>
        /// <param name="tenantId">
        /// The tenant Id.
        /// </param>
        protected AuthenticationService(long siteId, string virtualPath, string friendlyName, Guid tenantId)
            : base(siteId, virtualPath, friendlyName, tenantId)
        {
            Initialize();
        }

        /// <summary>
        /// Performs initialization.
        /// </summary>
        private void Initialize()
        {
            // New objects are created rather than old ones cleared, so a reload or repopulation
            // starts empty and keeps no entries from an earlier load.
            Authentication = new Authentication();
            AuthenticationOptions = new AuthenticationOptions();
            AuthenticationSettings = new AuthenticationSettings();
            PnaAuthentication = new PnaAuthentication();
            FarmsConfiguration = new FarmsConfiguration();
            FeatureData = new Dictionary<string, string>();
        }

        /// <summary>
        /// Gets the token producer service.
        /// </summary>
        /// <value>The TokenManager.</value>
        public TokenManager ProducerService
        {
            get
            {
                // Returns null when no token manager has this display name.
                var tmStore = TokenManagers.FirstOrDefault(tm => tm.DisplayName.Equals(tokenProducerServiceDisplayName));
                return tmStore;
            }
        }

        /// <summary>
        /// Gets the service token certificate.
        /// </summary>
        /// <value>The service token certificate.</value>
        public Certificate ServiceTokenCertificate
        {
            get
            {
                var tmStore = TokenManagers.FirstOrDefault(tm => tm.DisplayName.Equals(tokenProducerServiceDisplayName));
                if (tmStore != null)
                {
                    // The certificate is the one whose Id equals the producer's signing id. The
                    // result is null if there is no producer or no such certificate.
                    string thumbprint = tmStore.RelyingParties.SigningId;
                    return Certificates.FirstOrDefault(cert => cert.Id.Equals(thumbprint));
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the token validation service.
        /// </summary>
        /// <value>The token validation service.</value>
        public TokenManager TokenValidationService
        {
            get
            {
                var tmValidate = TokenManagers.FirstOrDefault(tm => tm.DisplayName.Equals(tokenValidationServiceDisplayName));
                return tmValidate;
            }
        }

        /// <summary>
        /// Gets the token issuer URL.
        /// </summary>
        /// <value>The token issuer URL.</value>
        public string TokenIssuerUrl
        {
            get
            {
                var tmValidate = TokenManagers.FirstOrDefault(tm => tm.DisplayName.Equals(tokenValidationServiceDisplayName));
                // Only the first trusted issuer is used. The result is null when the validation
                // service is absent or has no issuers.
                return tmValidate != null && tmValidate.TrustedIssuers.Any() ? tmValidate.TrustedIssuers[0].Url : null;
            }
        }

        /// <summary>
        /// Gets or sets the authentication service authentication options.
        /// </summary>
        /// <value>The authentication options.</value>
        public AuthenticationOptions AuthenticationOptions { get; set; }

        /// <summary>
        /// Gets or sets the authentication service availability.
        /// </summary>
        /// <value>The authentication.</value>
        public Authentication Authentication { get; set; }

        /// <summary>
        /// Gets or sets the authentication service authentication settings.
        /// </summary>
        /// <value>The authentication settings.</value>
        public AuthenticationSettings AuthenticationSettings { get; set; }

        /// <summary>
        /// Gets or sets the PnaProtocolAuthentication service availability.
        /// </summary>
        /// <value>The token authentication endpoint.</value>
        public PnaAuthentication PnaAuthentication { get; set; }

        /// <summary>
        /// Reloads this instance.
        /// </summary>
        public override void Reload()
        {
            // Settings are reset to fresh objects before the base reload, so earlier objects are
            // not carried over.
            Initialize();
            base.Reload();
        }

        /// <summary>
        /// Gets or sets the farm sets.
        /// </summary>
        /// <value>The farm sets.</value>
        public FarmsConfiguration FarmsConfiguration { get; set; }

        #region StoreFrontWebService overrides

        /// <summary>
        /// Gets a deep copy clone of this object.
        /// </summary>
        /// <returns>A clone of the object represented by the interface instance</returns>
        public override IConfigBasedFeature Clone()
        {
            // base.Clone must produce an AuthenticationService. Any other result is reported as a
            // NullReferenceException.
            var clone = base.Clone() as AuthenticationService;
            if (clone == null)
            {
                throw new NullReferenceException("AuthenticationService");
            }

            // The model from GetCloneableModel is not populated, so it holds only the empty
            // objects from Initialize. These copies of this instance's settings replace them.
            clone.Authentication = Authentication.Clone();
            clone.AuthenticationOptions = AuthenticationOptions.Clone();
            clone.AuthenticationSettings = AuthenticationSettings.Clone();
            clone.PnaAuthentication = PnaAuthentication.Clone();
            clone.FarmsConfiguration = FarmsConfiguration.Clone();
            return clone;
        }

        /// <summary>
        /// Gets the cloneable model.
        /// </summary>
        /// <returns>The cloneable model</returns>
        protected override ConfigBasedFeature GetCloneableModel()
        {
            // populate is false, so building the clone model does not read configuration. Clone
            // fills in the settings afterwards.
            return new AuthenticationService(SiteId, VirtualPath, FriendlyName, Configuration, TenantId, FeatureInstanceId, FeatureData, false);
        }

        /// <summary>
        /// Gets the service configuration from the specified configuration.
        /// </summary>
        protected override void GetConfiguration()
        {
            // Reset first, so population adds to empty settings rather than to entries from a
            // previous load.
            Initialize();
            new ConfigObjectManager(ManagerMap).PopulateObjects(Configuration, this);
            base.GetConfiguration();
        }

        /// <summary>
        /// Sets the service configuration.
        /// </summary>
        protected override void SetConfiguration()
        {
            // This service's own sections are written before the base class saves its part.
            new ConfigObjectManager(ManagerMap).SaveObjects(Configuration, this);
            base.SetConfiguration();
        }

        #endregion
    }
}
