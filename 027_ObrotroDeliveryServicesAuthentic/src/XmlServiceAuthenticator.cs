namespace Obrotro.DeliveryServices.Authentication.XmlServiceAuthenticator
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
    using Obrotro.DeliveryServices.Security.Authentication;
    using Obrotro.DeliveryServices.WING.Adaptors;

    using com.obrotro.wing;
    using com.obrotro.wing.core;

    using PublicAPI.coreapi;
    using Source = com.obrotro.wing.core.mpssourceimpl.MPSSourceImpl;

    /// <summary>
    /// Xml Service Authentication subsystem.
    /// </summary>
    public class XmlServiceAuthenticator : IStaticWrapper, IExplicitAuthenticator
    {
        /// <summary>
        /// Source factory.
        /// </summary>
        private static readonly MpsSourcesFactory SourcesFactory = new MpsSourcesFactory();

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlServiceAuthenticator"/> class.
        /// </summary>
        public XmlServiceAuthenticator()
        {
            // This throws ConfigurationErrorsException when the section or the "Default" farmset
            // cannot be read, so construction fails on bad configuration.
            var farmsetSettings = new WING.FarmsetParser("obrotro.deliveryservices/wing/farmsets", "Default").CreateFarmsetSettings();

            // Keys are upper-cased with the invariant culture and values are trimmed before
            // parsing. Two keys that differ only in case would collide, and ToDictionary then
            // throws ArgumentException.
            var wiConfiguration = BuildWIConfigurationFromFarmset(farmsetSettings.ToDictionary(kv => kv.Key.ToUpperInvariant(), kv => kv.Value.Trim()));
            this.AppAccessMethodConfiguration = wiConfiguration.AppAccessMethodConfiguration;
            // Only these four parts of the parsed configuration are passed on to build the farm
            // sources.
            this.Configuration = new com.obrotro.wing.config.Configuration()
                                     {
                                         GlobalConfig = wiConfiguration.GlobalConfig,
                                         MPSFarmConfigs = wiConfiguration.MPSFarmConfigs,
                                         DMZRoutingPolicy = wiConfiguration.DMZRoutingPolicy,
                                         ClientProxyPolicy = wiConfiguration.ClientProxyPolicy
                                     };
            // These settings are fixed and are not read from the farmset.
            this.AuthenticationConfiguration = WING.WingAuthenticationConfigurationFactory.Create();
            this.StaticEnvironmentAdaptor = new WingStaticEnvAdaptor();

            // One built source can hold several farms. They are flattened and duplicates are
            // dropped, so each farm is visited once per sign-in and per password change.
            this.Farms = SourcesFactory.BuildSources(this.StaticEnvironmentAdaptor, this.Configuration, null).SelectMany<ISource, ISource>(ExtractedFarms).Distinct().ToArray();

            this.Engine = null;
        }

        #region IStaticWrapper properties

        /// <summary>
        /// Gets the Xml PS farms.
        /// </summary>
        public ISource[] Farms { get; private set; }

        /// <summary>
        /// Gets the Wing MPS engine.
        /// </summary>
        public com.obrotro.wing.core.IProvider Engine { get; private set; }

        /// <summary>
        /// Gets the configuration file.
        /// </summary>
        public com.obrotro.wing.config.Configuration Configuration { get; private set; }

        /// <summary>
        /// Gets the app access method configuration data.
        /// </summary>
        public com.obrotro.wi.config.AppAccessMethodConfiguration AppAccessMethodConfiguration { get; private set; }

        /// <summary>
        /// Gets the authentication configuration.
        /// </summary>
        public WingAuthenticationConfiguration AuthenticationConfiguration { get; private set; }

        /// <summary>
        /// Gets the static adaptor.
        /// </summary>
        public StaticEnvironmentAdaptor StaticEnvironmentAdaptor { get; private set; }

        #endregion

        /// <summary>
        /// Gets a value indicating whether the authenticator supports account management.
        /// </summary>
        /// <value>
        /// <c>true</c> if the authenticator supports account management; otherwise, <c>false</c>.
        /// </value>
        public bool SupportsAccountManagement
        {
            // This is always false, and UnlockAccount and ResetPassword below always report
            // failure.
            get { return false; }
        }

        /// <summary>
        /// Authenticates the specified user using explicit credentials.
        /// </summary>
        /// <param name="userInfo">The user information.</param>
        /// <param name="obtainExpiryInformation">
        /// A boolean value indicating whether to return password expiry information in the event of a successful outcome.
        /// Setting this true implies a performance penalty.
        /// </param>
        /// <returns>An <see cref="AuthenticationResult"/> object representing the result of authenticating the user.</returns>
        public AuthenticationResult Authenticate(UserInfo userInfo, bool obtainExpiryInformation)
        {
            if (userInfo == null)
            {
                throw new ArgumentNullException("userInfo");
            }

            // A null token means conversion failed. That is reported as Failed, with no user info.
            var token = userInfo.ToAccessToken(this.AuthenticationConfiguration);
            if (token == null)
            {
                return new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.Failed };
            }

            // Every farm gets its own AuthenticationFunctor. A null combined result is reported as
            // Failed.
            var accessToken = new com.obrotro.wing.facadesupport.MultiFarmAuthModeInvoker(com.obrotro.wing.types.MultiFarmAuthMode.ALL)
                .Invoke(this.Farms.Select(AccessTokenValidationMethod()).ToArray(), token.Token);

            return accessToken == null ? 
                new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.Failed } : 
                accessToken.ToAuthenticationResult(token, obtainExpiryInformation);
        }

        /// <summary>
        /// Unlocks the locked account for the specified user.
        /// </summary>
        /// <param name="userInfo">The user information data.</param>
        /// <returns>An <see cref="UnlockAccountResult"/> object representing the result of unlocking the user's account.</returns>
        public UnlockAccountResult UnlockAccount(UserInfo userInfo)
        {
            return new UnlockAccountResult()
                       {
                           UnlockAccountStatus = UnlockAccountStatus.FailedUnknownError
                       };
        }

        /// <summary>
        /// Changes the password for the specified user.
        /// </summary>
        /// <param name="userInfo">The user information.</param>
        /// <param name="oldPassword">The old password.</param>
        /// <param name="newPassword">The new password.</param>
        /// <returns>A <see cref="ChangePasswordResult"/> object representing the result of the password change attempt.</returns>
        public ChangePasswordResult ChangePassword(UserInfo userInfo, string oldPassword, string newPassword)
        {
            if (userInfo == null)
            {
                throw new ArgumentNullException("userInfo");
            }

            // This default is returned whenever no farm gives a usable answer, and it carries no
            // UserInfo.
            var returnVal = new ChangePasswordResult { ChangePasswordStatus = ChangePasswordStatus.FailedChangePassword };

            var accessToken = userInfo.ToAccessToken(this.AuthenticationConfiguration);
            // Only a ChangeablePasswordBasedAccessToken can change a password. Any other token, or
            // a failed conversion, gives the general failure.
            var wingToken = accessToken == null ? null : accessToken.Token as com.obrotro.authentication.tokens.ChangeablePasswordBasedAccessToken;
            if (wingToken == null)
            {
                // Password not supported/unchangeable
                return returnVal;
            }

            // notSupported stays true until some farm answers with anything other than
            // NOT_SUPPORTED.
            var notSupported = true;
            var returnStatus = com.obrotro.wing.types.ChangePasswordResult.NOT_SUPPORTED;

            // Change password.
            foreach (var farm in this.Farms)
            {
                try
                {
                    // The first farm whose answer is not NOT_SUPPORTED decides the result, whether
                    // it succeeded or failed, and later farms are not tried. A farm that throws
                    // SourceIOException is skipped, but any other exception propagates to the
                    // caller.
                    returnStatus = farm.changePassword(wingToken, oldPassword, newPassword);

                    if (returnStatus == com.obrotro.wing.types.ChangePasswordResult.NOT_SUPPORTED)
                    {
                        continue;
                    }

                    // change password was actually attempted (ignoring success or failure)
                    notSupported = false;

                    // break out early rather than checking for a user existence since
                    // change password on this farm will meet all the requirements
                    break;
                }
                catch (SourceIOException exception)
                {
                    TraceHelper.Tracer.WriteInformation("[XmlServiceAuthenticator.ChangePassword] Farm {0} not contactable when attempting change password, the error was: {1}", farm.Name, exception);
                }
            }

            // Both conditions hold only when every farm answered NOT_SUPPORTED or could not be
            // contacted, which includes an empty farm list.
            if (returnStatus == com.obrotro.wing.types.ChangePasswordResult.NOT_SUPPORTED && notSupported)
            {
                TraceHelper.Tracer.WriteWarning("[XmlServiceAuthenticator.ChangePassword] No farms were contactable when attempting change password");
                return returnVal;
            }

            // For example, NEW_INVALID becomes NewInvalidPasswordComplexity and USER_OR_OLD_INVALID becomes
            // OldInvalid.
            var changePasswordStatus = returnStatus.ToChangePasswordStatus();

            // On success the new password is returned and the expired flag is cleared. On failure
            // the old password and the token's expired state are kept. The SID and groups are
            // always empty here, so callers cannot rely on them.
            return new ChangePasswordResult
            {
                ChangePasswordStatus = changePasswordStatus,
                UserInfo = new UserInfo
                {
                    Password = changePasswordStatus == ChangePasswordStatus.Success ? newPassword : oldPassword,
                    UserIdentity = userInfo.UserIdentity,
                    UserSecurityIdentifier = null,
                    Groups = new List<string>(),
                    PasswordExpired = changePasswordStatus != ChangePasswordStatus.Success && wingToken.HasPasswordExpired
                }
            };
        }

        /// <summary>
        /// Resets the password for the specified user.
        /// </summary>
        /// <param name="userInfo">The user information.</param>
        /// <param name="newPassword">The new password.</param>
        /// <returns>
        /// A <see cref="ChangePasswordResult" /> object representing the result of the password change attempt.
        /// </returns>
        public ChangePasswordResult ResetPassword(UserInfo userInfo, string newPassword)
        {
            return new ChangePasswordResult()
            {
                ChangePasswordStatus = ChangePasswordStatus.FailedChangePassword,
                UserInfo = userInfo
            };
        }

        /// <summary>
        /// Builds the web interface configuration from the farmset settings.
        /// </summary>
        /// <param name="settings">The farmset settings.</param>
        /// <returns>The parsed configuration.</returns>
        private static com.obrotro.wi.config.WIConfiguration BuildWIConfigurationFromFarmset(Dictionary<string, string> settings)
        {
            // A null dictionary fails with a configuration error before any parsing starts.
            if (settings == null)
            {
                throw new com.obrotro.wi.config.ConfigurationException(config.config.CommonStringsLocaliser.GetNullSettingsMessage());
            }

            // All parsers fill this one shared object.
            var wiConfiguration = new com.obrotro.wi.config.WIConfiguration { Settings = settings };

            com.obrotro.wi.config.ConfigurationParser.buildDiagnosticLoggerConfiguration(wiConfiguration.DiagnosticLoggerConfiguration, settings);
            com.obrotro.wi.config.ConfigurationParser.buildWISettings(wiConfiguration, settings);
            com.obrotro.wi.config.ConfigurationParser.buildGlobalConfiguration(wiConfiguration, settings);
            com.obrotro.wi.config.ConfigurationParser.buildDMZRoutingPolicy(wiConfiguration.DMZRoutingPolicy, settings);
            com.obrotro.wi.config.ConfigurationParser.buildClientProxyPolicy(wiConfiguration.ClientProxyPolicy, settings);
            com.obrotro.wi.config.FarmConfigurationParser.buildFarmConfiguration(wiConfiguration, settings);
            com.obrotro.wi.config.ConfigurationParser.buildClearTypeRemotingConfiguration(wiConfiguration.ClearTypeRemotingConfiguration, settings);
            com.obrotro.wi.config.ConfigurationParser.buildAccountSelfServiceConfiguration(wiConfiguration.AccountSelfServiceConfiguration, settings);
            com.obrotro.wi.config.ConfigurationParser.buildAppAccessMethodConfiguration(wiConfiguration.AppAccessMethodConfiguration, wiConfiguration.ClientDeploymentConfiguration, settings);
            com.obrotro.wi.config.ConfigurationParser.buildDesktopApplianceConfiguration(wiConfiguration.DesktopApplianceConfiguration, settings);
            // This reads the access methods filled in by buildAppAccessMethodConfiguration above,
            // so it has to stay after that call.
            com.obrotro.wi.config.ConfigurationParser.setGlobalConfigurationClientTypes(wiConfiguration.GlobalConfig, wiConfiguration.AppAccessMethodConfiguration.getAppAccessMethods());

            return wiConfiguration;
        }

        /// <summary>
        /// Extracts the farm instance.
        /// </summary>
        /// <param name="provider">The provider.</param>
        private static IEnumerable<ISource> ExtractedFarms(com.obrotro.wing.core.IProvider provider)
        {
            // Only providers of the concrete MPSSourceImpl type are kept. Duplicates are dropped
            // here within one provider tree, and again across providers in the constructor.
            return ProviderUtilities.FindProvidersByType<Source>(provider).Cast<ISource>().Distinct();
        }

        /// <summary>
        /// Returns a selector which returns a functor to validate the supplied sid-based access token against a farm.
        /// </summary>
        /// <returns>a selector which returns a functor to validate the supplied sid-based access token against a farm</returns>
        private static Func<ISource, com.obrotro.wing.facadesupport.MultiFarmDelegate> AccessTokenValidationMethod()
        {
            // A new functor is created for each farm on every call.
            return source =>
                {
                    var authenticationFunctor = new WING.AuthenticationFunctor(source);
                    return authenticationFunctor.Invoke;
                };
        }
    }
}
