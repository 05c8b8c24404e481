/*
 * Turns a flat dictionary of configuration settings, keyed by upper-cased names and holding raw
 * strings, into populated WIConfiguration and PNAConfiguration objects. The two top-level builders
 * create the configuration and pass it, or one of its sub-objects, to a series of section builders
 * in a fixed order. Each section builder reads its keys, parses them with the shared parse helpers
 * and writes the results onto the object it was given. Absent keys usually leave the existing
 * value or a stated default in place, and a malformed value is reported by throwing
 * ConfigurationException with a localised message. The generic helpers at the end wrap lookup,
 * trimming, integer and time-span parsing and range checks, so that most settings need one call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.wi.config.auth;
using com.obrotro.wi.types;
using com.obrotro.wing.config;
using com.obrotro.wing.core;
using com.obrotro.wing.types;
using com.obrotro.wing.util;
using Obrotro.DeliveryServices.CoreUtilities;
using static com.obrotro.sslsdk.dotnet.ConnectionModel;

namespace com.obrotro.wi.config
{
	/// <summary>
	/// Holds no mutable state: the methods work only on their arguments and the two read-only
	/// on/off keywords near the end, so they can be called in any order except where one builder
	/// reads what an earlier one filled in.
	/// </summary>
	public static class ConfigurationParser
	{
		/// <summary>
		/// Builds the full WI configuration in one pass; the first ConfigurationException thrown by
		/// any section builder ends the build and no configuration is returned.
		/// </summary>
		public static WIConfiguration buildWIConfiguration(Dictionary<string, string> settings)
		{
			if (settings == null)
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetNullSettingsMessage());
			}

			// The raw dictionary is kept on the configuration as well as being passed to each
			// builder below.
			var configuration = new WIConfiguration { Settings = settings };

			// Each section builder writes into a sub-object that the WIConfiguration instance
			// already exposes, so these calls fill existing objects rather than replacing them.
			buildDiagnosticLoggerConfiguration(configuration.DiagnosticLoggerConfiguration, settings);
			buildWISettings(configuration, settings);
			buildGlobalConfiguration(configuration, settings);

			buildDMZRoutingPolicy(configuration.DMZRoutingPolicy, settings);
			buildClientProxyPolicy(configuration.ClientProxyPolicy, settings);
			buildAuthenticationConfiguration(configuration.AuthenticationConfiguration, settings);
			// Farm settings are handled by a separate parser, which receives the whole
			// configuration rather than one section.
			FarmConfigurationParser.buildFarmConfiguration(configuration, settings);
			buildClearTypeRemotingConfiguration(configuration.ClearTypeRemotingConfiguration, settings);
			buildAccountSelfServiceConfiguration(configuration.AccountSelfServiceConfiguration, settings);
			// The client deployment section is passed in because this builder can replace its
			// enabled clients when both streaming and remote access are configured.
			buildAppAccessMethodConfiguration(configuration.AppAccessMethodConfiguration, configuration.ClientDeploymentConfiguration, settings);
			buildDesktopApplianceConfiguration(configuration.DesktopApplianceConfiguration, settings);
			// Must stay after buildAppAccessMethodConfiguration, because the client types are
			// derived from the access methods that call has just added.
			setGlobalConfigurationClientTypes(configuration.GlobalConfig, configuration.AppAccessMethodConfiguration.getAppAccessMethods());

			return configuration;
		}


		// returns a new PNA configuration object based on the given settings
		public static PNAConfiguration buildPNAConfiguration(Dictionary<string, string> settings)
		{
			// Same null guard as the WI builder, so both entry points reject a missing dictionary
			// before anything is created.
			if (settings == null)
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetNullSettingsMessage());
			}

			// The PNA variant skips the WI-only sections (WI settings, account self-service and
			// desktop appliance) and adds the PNA change-password method.
			var configuration = new PNAConfiguration { Settings = settings };

			// Runs first and on its own key, so its result does not depend on any other section.
			buildPNAChangePasswordMethodConfiguration(configuration, settings);
			buildDiagnosticLoggerConfiguration(configuration.DiagnosticLoggerConfiguration, settings);
			buildGlobalConfiguration(configuration, settings);
			FarmConfigurationParser.buildFarmConfiguration(configuration, settings);
			buildClearTypeRemotingConfiguration(configuration.ClearTypeRemotingConfiguration, settings);
			buildDMZRoutingPolicy(configuration.DMZRoutingPolicy, settings);
			buildClientProxyPolicy(configuration.ClientProxyPolicy, settings);
			buildAuthenticationConfiguration(configuration.AuthenticationConfiguration, settings);
			// Passing null for the client deployment section turns off the LOCAL_ICA override in
			// buildAppAccessMethodConfiguration for PNA.
			buildAppAccessMethodConfiguration(configuration.AppAccessMethodConfiguration, null, settings);
			// As in the WI builder, client types are set only after the access methods are known.
			setGlobalConfigurationClientTypes(configuration.GlobalConfig, configuration.AppAccessMethodConfiguration.getAppAccessMethods());

			return configuration;
		}

		/// <summary>
		/// Each appliance option is applied only when its key is present, so an absent key keeps
		/// whatever the DACConfiguration already holds.
		/// </summary>
		public static void buildDesktopApplianceConfiguration(DACConfiguration dacConfig, Dictionary<string, string> settings)
		{
			var configSetting = GetSettingAsString(settings, ConfigurationKeys.ConfKey_ApplianceMultiDesktop);
			if (configSetting != null)
			{
				dacConfig.setMultipleDesktopChoice(parseOnOff(configSetting));
			}

			configSetting = GetSettingAsString(settings, ConfigurationKeys.ConfKey_ApplianceEmbeddedSmartCardSSO);
			if (configSetting != null)
			{
				dacConfig.setEmbeddedSmartCardSSO(parseOnOff(configSetting));
			}

			// The PIN timeout must parse as an int greater than zero; for example "0" or "abc"
			// both throw with the same message, and an absent key leaves the timeout unchanged.
			ProcessOptionalIntSetting(
				settings, 
				ConfigurationKeys.ConfKey_ApplianceEmbeddedSmartCardSSOPinTimeout,
				dacConfig.setEmbeddedSmartCardSSOPinTimeout,
				_ => global::config.config.CommonStringsLocaliser.GetInvalidEmbeddedSmartCardSSOPinTimeoutMessage(),
				IsGreaterThanZero);
		}

		/// <summary>
		/// Fills the shared GlobalConfig of either configuration type; the config parameter itself
		/// is only consulted to choose the default high-colour icon sizes.
		/// </summary>
		public static void buildGlobalConfiguration(Configuration config, Dictionary<string, string> settings)
		{
			var cfg = config.GlobalConfig;

			var configSetting = GetSettingAsString(settings, ConfigurationKeys.ConfKey_AddressResolutionType);
			if (configSetting != null)
			{
				// Accepts DNS, DNS-PORT, IPv4 or IPv4-PORT in any case, via
				// parseAddressResolutionType.
				cfg.MPSAddressResolutionType = parseAddressResolutionType(configSetting);
			}

			configSetting = GetSettingAsString(settings, ConfigurationKeys.ConfKey_RequestICAClientSecureChannel);
			if (configSetting != null)
			{
				cfg.RequestClientSSLMode = parseSSLConnectionMode(configSetting);
			}

			configSetting = GetSettingAsString(settings, ConfigurationKeys.ConfKey_IgnoreClientProvidedClientAddress);
			if (configSetting != null)
			{
				// The key names an "ignore" flag, so its value is inverted: "On" sets
				// TrustClientSuppliedAddresses to false.
				cfg.TrustClientSuppliedAddresses = !parseOnOff(configSetting);
			}

			configSetting = GetSettingAsString(settings, ConfigurationKeys.ConfKey_PooledSockets);
			if (configSetting != null)
			{
				cfg.SocketPooling = parseOnOff(configSetting);
			}

			// Attempts must be at least 1; "0" or a negative number throws.
			ProcessOptionalIntSetting(settings, ConfigurationKeys.ConfKey_ServerCommunicationAttempts,
				commAttempts => cfg.RequestLimitCount = commAttempts,
				_ => global::config.config.CommonStringsLocaliser.GetInvalidServerCommunicationAttemptsMessage(),
				IsGreaterThanZero);

			// The setting is given in seconds and stored in milliseconds, for example 30 becomes
			// 30000; no range check is passed here, unlike the attempts setting above.
			ProcessOptionalIntSetting(settings, ConfigurationKeys.ConfKey_CommunicationTimeout,
				commTimeout => cfg.NetworkTimeoutMillis = commTimeout * 1000,
				_ => global::config.config.CommonStringsLocaliser.GetInvalidTimeoutMessage());

			ProcessOptionalIntSetting(settings, ConfigurationKeys.ConfKey_ConnectionTimeout,
				connTimeout => cfg.NetworkConnectTimeoutMillis = connTimeout * 1000,
				_ => global::config.config.CommonStringsLocaliser.GetInvalidTimeoutMessage());

			// CertRevocationPolicy will be set to default value if not configured
			cfg.CertRevocationPolicy = parseCertRevocationPolicyOption(GetSettingAsString(settings, ConfigurationKeys.ConfKey_CertRevocationPolicy));

			// Parsed with TimeSpan.TryParse, so "00:05:00" gives five minutes while a bare "5"
			// gives five days.
			ProcessOptionalTimeSpanSetting(settings, ConfigurationKeys.ConfKey_BackgroundHealthCheckPollingPeriod,
				period => cfg.BackgroundHealthCheckPollingPeriod = period,
				_ => global::config.config.CommonStringsLocaliser.GetInvalidBackgroundHealthCheckPollingPeriodMessage());

			configSetting = GetSettingAsString(settings, ConfigurationKeys.ConfKey_AdvancedHealthCheck);
			if (configSetting != null)
			{
				// Passing the key name makes a bad value's error message name the setting.
				cfg.AdvancedHealthCheck = parseOnOff(configSetting, ConfigurationKeys.ConfKey_AdvancedHealthCheck);
			}

			configSetting = GetSettingAsString(settings, ConfigurationKeys.ConfKey_MultiFarmAuthenticationMode);
			if (configSetting != null)
			{
				// An empty string maps to ALL inside parseAuthModeOption, while an absent key
				// leaves the existing mode untouched.
				cfg.MultiFarmAuthenticationMode = parseAuthModeOption(configSetting);
			}

			configSetting = GetSettingAsString(settings, ConfigurationKeys.ConfKey_SuppressDuplicateResources);
			if (configSetting != null)
			{
				cfg.SuppressDuplicateResources = parseOnOff(configSetting);
			}

			configSetting = GetSettingAsString(settings, ConfigurationKeys.ConfKey_OverlayAutologonCredsWithTicket);
			if (configSetting != null)
			{
				cfg.OverlayAutologonCredsWithTicket = parseOnOff(configSetting);
			}

			configSetting = GetSettingAsString(settings, ConfigurationKeys.ConfKey_RequireLaunchReference);
			if (configSetting != null)
			{
				cfg.RequireLaunchReference = parseOnOff(configSetting);
			}

			configSetting = GetSettingAsString(settings, ConfigurationKeys.ConfKey_OverrideIcaClientname);
			if (configSetting != null)
			{
				cfg.OverrideIcaClientname = parseOnOff(configSetting);
			}

			configSetting = GetSettingAsString(settings, ConfigurationKeys.ConfKey_SetNoLoadBiasFlag);
			if (configSetting != null)
			{
				cfg.IsNoLoadBias = parseOnOff(configSetting, ConfigurationKeys.ConfKey_SetNoLoadBiasFlag);
			}

			configSetting = GetSettingAsString(settings, ConfigurationKeys.ConfKey_ShowDesktopViewer);
			if (configSetting != null)
			{
				cfg.ShowDesktopViewer = parseOnOff(configSetting, ConfigurationKeys.ConfKey_ShowDesktopViewer);
			}

			configSetting = GetSettingAsString(settings, ConfigurationKeys.ConfKey_AllowSpecialFolderRedirection);
			if (configSetting != null)
			{
				cfg.AllowSpecialFolderRedirection = parseOnOff(configSetting, ConfigurationKeys.ConfKey_AllowSpecialFolderRedirection);
			}

			// A fresh HighColorIcons object is always assigned below, so any sizes set earlier on
			// GlobalConfig are replaced rather than merged.
			var highColorIcons = new HighColorIcons();
			var requestedHighColorIconSize = GetSettingAsString(settings, ConfigurationKeys.ConfKey_RequestedHighColorIcons);
			if (requestedHighColorIconSize != null)
			{
				try
				{
					// A comma list such as "16,48" adds sizes in the order given; elements are
					// trimmed by parseHighColorIconSize.
					var sizes = requestedHighColorIconSize.Split(',');
					foreach (var element in sizes)
					{
						highColorIcons.addIconSize(parseHighColorIconSize(element));
					}
				}
				catch (InvalidOperationException)
				{
					// Invalid elements throw ConfigurationException directly from
					// parseHighColorIconSize; these handlers turn exceptions raised while adding a
					// size into the same message, quoting the whole list.
					throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidHighColorIconSizeMessage(requestedHighColorIconSize));
				}
				catch (ArgumentException)
				{
					throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidHighColorIconSizeMessage(requestedHighColorIconSize));
				}
			}
			else if (config is PNAConfiguration)
			{
				// With no configured value, a PNA configuration requests 16, 32 and 48.
				highColorIcons.addIconSize(HighColorIcons.SIZE_16);
				highColorIcons.addIconSize(HighColorIcons.SIZE_32);
				highColorIcons.addIconSize(HighColorIcons.SIZE_48);
			}
			else
			{
				// A WI configuration defaults to 32 then 16, with 32 added first.
				highColorIcons.addIconSize(HighColorIcons.SIZE_32);
				highColorIcons.addIconSize(HighColorIcons.SIZE_16);
			}

			cfg.RequestedHighColorIconSizes = highColorIcons;

			configSetting = GetSettingAsString(settings, ConfigurationKeys.ConfKey_AdvancedRadeRequestValidation);
			if (configSetting != null)
			{
				cfg.AdvancedRadeRequestValidation = parseOnOff(configSetting);
			}

			var filterByTypesInclude = GetSettingAsString(settings, ConfigurationKeys.ConfKey_FilterByTypesInclude);
			var filterByKeywordsInclude = GetSettingAsString(settings, ConfigurationKeys.ConfKey_FilterByKeywordsInclude);
			var filterByKeywordsExclude = GetSettingAsString(settings, ConfigurationKeys.ConfKey_FilterByKeywordsExclude);
			// The three filter strings are passed through unparsed and may be null when their keys
			// are absent.
			cfg.ResourceFiltering = new ResourceFiltering(filterByTypesInclude, filterByKeywordsInclude, filterByKeywordsExclude);

			// Each leasing expiry is a whole number of seconds, zero or more, converted to a
			// TimeSpan by ProcessLeasingExpiry.
			ProcessLeasingExpiry(settings, ConfigurationKeys.ConfKey_LeasingStatusExpiryLeasing
				, value => cfg.LeasingConfiguration.ExpiryLeasing = value);

			ProcessLeasingExpiry(settings, ConfigurationKeys.ConfKey_LeasingStatusExpiryFailed
				, value => cfg.LeasingConfiguration.ExpiryFailed = value);

			ProcessLeasingExpiry(settings, ConfigurationKeys.ConfKey_LeasingStatusExpiryPending
				, value => cfg.LeasingConfiguration.ExpiryPending = value);
		}

		// Initializes the DMZ routing policy of a connection agent from the given configuration
		// file settings.
		public static void buildDMZRoutingPolicy(ConnectionRoutingPolicy crp, Dictionary<string, string> settings)
		{
			// Read before the address map is parsed, because each SG route built below receives
			// this flag.
			var allowDynamicGateways = GetOnOffSetting(settings, ConfigurationKeys.ConfKey_AllowDynamicGateways, false);
			crp.AllowDynamicGateways = allowDynamicGateways;

			string altAddrControl = GetSettingAsString(settings, ConfigurationKeys.ConfKey_AlternateAddressControl);

			// A missing AlternateAddressControl key behaves the same as "Off": every client gets
			// the normal, non-alternate address.
			if ((altAddrControl == null) || Strings.EqualsIgnoreCase(BooleanOffValue, altAddrControl))
			{

				crp.Default = new SimpleConnectionRoute { UseAlternateAddress = false };
			}
			else if (Strings.EqualsIgnoreCase(BooleanOnValue, altAddrControl))
			{

				crp.Default = new SimpleConnectionRoute { UseAlternateAddress = true };
			}
			else if (Strings.EqualsIgnoreCase("MAPPED", altAddrControl))
			{

				// In MAPPED mode the route depends on the client address, taken from a separate
				// client address map setting.
				string mappingValue = GetSettingAsString(settings, ConfigurationKeys.ConfKey_ClientAddressMap);

				if (mappingValue == null)
				{
					// Without a map this returns early and leaves Default as it was before the
					// call.
					return;
				}

				var mappings = mappingValue.Split(',');

				if ((mappings.Length % 2) != 0)
				{
					throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetClientAddressMapErrorMessage());
				}

				for (int n = 0; n < mappings.Length; n += 2)
				{
					string condition = mappings[n].Trim();
					// Upper-casing and trimming make the behaviour keywords case-insensitive, so "
					// alternate" matches ALTERNATE.
					string behaviour = mappings[n + 1].ToUpper().Trim();

					ConnectionRoute cr;

					// The inner CR is either a simple route conforming to the DMZ address control setting
					// (normal or alternate), a translation map, or an SGroute object
					if (behaviour == "NORMAL")
					{
						cr = new SimpleConnectionRoute { UseAlternateAddress = false };
					}
					else if (behaviour == "ALTERNATE")
					{
						cr = new SimpleConnectionRoute { UseAlternateAddress = true };
					}
					else if (behaviour == "TRANSLATED")
					{
						// A TRANSLATED route needs the server address map key; without it the
						// whole policy fails.
						string translationMap = GetSettingAsString(settings, ConfigurationKeys.ConfKey_ServerAddressMap);
						if (translationMap == null)
						{
							throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetNoServerAddressMapMessage());
						}

						cr = parseAddressTranslationMap(translationMap);
					}
					else if (behaviour.StartsWith("SG"))
					{
						// Any behaviour starting with SG, such as SG, SGALTERNATE or SGTRANSLATED,
						// becomes a gateway route, and buildSGRoute picks the internal route from
						// the full keyword.
						cr = buildSGRoute(settings, behaviour, crp.AllowDynamicGateways);
					}
					else
					{
						throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetUnrecognizedConnRouteMessage());
					}

					// special case for the last client address map element
					if (condition == "*")
					{
						// the default route
						crp.Default = cr;
					}
					else
					{
						// Conditions other than "*" must be Addr/Mask pairs; parseAddressCondition
						// itself throws on malformed input.
						AddressCondition ac = parseAddressCondition(condition);
						if (ac == null)
						{
							throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidSubnetMessage());
						}

						ConnectionRoutingRule crr = new ConnectionRoutingRule { Condition = ac, Result = cr };
						// Rules are appended in the order they appear in the map, while a "*"
						// entry anywhere in it sets Default instead, with the last "*" winning.
						crp.AppendRule(crr);
					}
				}
			}
			else
			{
				// Any other AlternateAddressControl value is rejected, and the message quotes it.
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidAlternateAddressMessage(altAddrControl));
			}
		}

		// Initializes the client proxy policy of a connection agent from the given configuration
		// file settings.
		public static void buildClientProxyPolicy(ClientProxyPolicy cpp, Dictionary<string, string> settings)
		{
			// Without a ClientProxy key no rules or default are set, and the policy keeps its
			// existing state.
			string clientProxy = GetSettingAsString(settings, ConfigurationKeys.ConfKey_ClientProxy);
			if (clientProxy == null)
			{
				return;
			}

			var rules = clientProxy.Split(',');

			// Entries come in triples of condition, proxy type and address, for example
			// "*,SOCKS,proxy:1080"; a count that is not a multiple of three throws.
			if ((rules.Length % 3) != 0)
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetClientProxyMapErrorMessage());
			}

			for (int n = 0; n < rules.Length; n += 3)
			{
				string condition = rules[n].Trim();
				// parseProxyType trims the type itself and also accepts SECURE as another name for
				// HTTPS.
				ProxyType proxyType = parseProxyType(rules[n + 1]);
				string proxyAddress = rules[n + 2].Trim();

				ProxySpecification proxySpec;

				// For HTTPS or SOCKS proxy, read in the specified address
				if ((proxyType == ProxyType.SOCKS) || (proxyType == ProxyType.HTTPS))
				{

					// If an address is missing, generate an error
					if (proxyAddress == "-")
					{
						// "-" is the placeholder for "no address"; it is only an error for SOCKS
						// and HTTPS, which need a real proxy address.
						throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetNoProxyAddressMessage());
					}

					// The address may be host, host:port or :port, as parsed by
					// parseServiceAddress.
					ServiceAddress proxyAddr = parseServiceAddress(proxyAddress);
					proxySpec = new DirectProxySpecification(proxyType, proxyAddr);
				}
					// For other proxy types, read in a simple specification
				else
				{
					// Other proxy types ignore the third element of the triple, so any text, "-"
					// included, is accepted there.
					proxySpec = new SimpleProxySpecification(proxyType);
				}

				// special case for the last client proxy rule
				if (condition == "*")
				{
					// the default proxy spec
					cpp.Default = proxySpec;
				}
				else
				{
					// parseAddressCondition throws on any condition other than a well-formed
					// Addr/Mask pair, so a rule is added only for valid conditions.
					AddressCondition ac = parseAddressCondition(condition);
					var rule = new ClientProxyRule(ac, proxySpec);
					// Rules are kept in the order they were written in the setting.
					cpp.Rules.Add(rule);
				}
			}
		}

		public static void buildClearTypeRemotingConfiguration(ClearTypeRemotingConfiguration ctrConfig, Dictionary<string, string> settings)
		{
			// Only an explicit value changes font smoothing; otherwise the existing setting
			// remains.
			string allowFontBit = GetSettingAsString(settings, ConfigurationKeys.ConfKey_AllowFontSmoothing);
			if (allowFontBit != null)
			{
				ctrConfig.AllowClearTypeRemoting = parseOnOff(allowFontBit);
			}
		}


		// Initializes the change password method of a PNA configuration from the given configuration
		// file settings.
		private static void buildPNAChangePasswordMethodConfiguration(PNAConfiguration config, Dictionary<string, string> settings)
		{

			// An absent key leaves the PNA configuration's existing change-password method.
			string cpm = GetSettingAsString(settings, ConfigurationKeys.ConfKey_PNAChangePasswordMethod);
			if (cpm != null)
			{
				config.ChangePasswordMethod = parsePNAChangePasswordMethod(cpm);
			}
		}

		// builds a new AuthPoint from the given config settings
		public static AuthPoint buildAuthenticationPoint(Dictionary<string, string> settings)
		{
			// The AuthenticationPoint value is passed unmodified to AuthPointType.fromString,
			// which decides which of the builders below is used.
			var authPoint = GetSettingAsString(settings, ConfigurationKeys.ConfKey_AuthenticationPoint);
			AuthPointType authPointType = AuthPointType.fromString(authPoint);

			AuthPoint ap;
			if (AuthPointType.ACCESS_GATEWAY.Equals(authPointType))
			{
				ap = buildAgAuthPoint(settings);
			}
			else if (AuthPointType.ADFS.Equals(authPointType))
			{
				ap = buildAdfsAuthPoint(settings);
			}
			else if (AuthPointType.THIRD_PARTY.Equals(authPointType))
			{
				ap = new ThirdPartyAuthPoint();
			}
			else if (AuthPointType.WEB_INTERFACE.Equals(authPointType))
			{
				ap = buildWiAuthPoint(settings);
			}
			else if (AuthPointType.WEB_SERVER.Equals(authPointType))
			{
				ap = new WebServerAuthPoint();
			}
			else
			{
				// Any value that maps to none of the five known types, or fails to map at all,
				// ends the configuration with an error naming it.
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetUnknownAuthPointMessage(authPoint));
			}

			return ap;
		}

		// return an AuthPoint for WebInterface authentication
		private static AuthPoint buildWiAuthPoint(Dictionary<string, string> settings)
		{
			// A WI authentication point carries the full set of configured authentication methods.
			IEnumerable<AuthMethod> authMethods = buildAuthenticationMethods(settings);
			var wiAuthPoint = new WIAuthPoint(authMethods);
			return wiAuthPoint;
		}

		// return an AuthPoint for ADFS
		private static AuthPoint buildAdfsAuthPoint(Dictionary<string, string> settings)
		{
			string logoffFederation = GetSettingAsString(settings, ConfigurationKeys.ConfKey_LogoffFederationService);

			// Logging off the federation service is off unless the key is present and parses as
			// on.
			bool logoffFederationService = logoffFederation != null && parseOnOff(logoffFederation, ConfigurationKeys.ConfKey_LogoffFederationService);
			var adfsAuthPoint = new ADFSAuthPoint(logoffFederationService);

			return adfsAuthPoint;
		}

		// return an AuthPoint for AccessGateway Advanced authentication
		private static AuthPoint buildAgAuthPoint(Dictionary<string, string> settings)
		{
			// The password prompt defaults to off and is changed only by an explicit value.
			bool isPasswordRequired = false;
			string promptPassword = GetSettingAsString(settings, ConfigurationKeys.ConfKey_AGEPromptPassword);
			if (promptPassword != null)
			{
				isPasswordRequired = parseOnOff(promptPassword, ConfigurationKeys.ConfKey_AGEPromptPassword);
			}

			string ageWebServiceURL = GetSettingAsString(settings, ConfigurationKeys.ConfKey_AGEWebServiceURL);

			// The web service URL is mandatory for this auth point; blank or whitespace-only text
			// counts as missing.
			if (Strings.IsEmptyOrWhitespace(ageWebServiceURL))
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetNoAgeWebServiceUrlMessage());
			}
			else
			{
				// Accepts absolute URLs with the http, https or ssl scheme, compared without
				// regard to case.
				if (!IsWellFormedAbsoluteUrl(ageWebServiceURL, Uri.UriSchemeHttp, Uri.UriSchemeHttps, "ssl"))
				{
					throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidAGEWebServiceUrlMessage(ageWebServiceURL));
				}
			}

			AGAuthenticationMethod authenticationMethod = AGAuthenticationMethod.EXPLICIT;
			string agMethod = GetSettingAsString(settings, ConfigurationKeys.ConfKey_AGAuthenticationMethod);
			if (agMethod != null)
			{
				// An unknown method name makes fromString return null, which is turned into a
				// configuration error; an absent key keeps EXPLICIT.
				authenticationMethod = AGAuthenticationMethod.fromString(agMethod);
				if (authenticationMethod == null)
				{
					throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidAGAuthMethodMessage(agMethod));
				}
			}

			// Password change defaults to NEVER for this auth point, unlike the explicit UDP
			// method, which keeps its own default.
			AllowChangePassword allowPasswordChange = AllowChangePassword.NEVER;
			string passwordChange = GetSettingAsString(settings, ConfigurationKeys.ConfKey_AllowUserPasswordChange);
			if (passwordChange != null)
			{
				allowPasswordChange = parseAllowChangePassword(passwordChange);
			}

			string showWarning = GetSettingAsString(settings, ConfigurationKeys.ConfKey_ShowPasswordExpiryWarning);
			string warningPeriod = GetSettingAsString(settings, ConfigurationKeys.ConfKey_PasswordExpiryWarningPeriod);
			// Both warning settings are passed as raw strings, possibly null, and interpreted by
			// PasswordExpiryWarningPolicy.
			var passwordExpiryWarningPolicy = new PasswordExpiryWarningPolicy(showWarning, warningPeriod);

			var agAuthPoint = new AGAuthPoint(isPasswordRequired, ageWebServiceURL, authenticationMethod, allowPasswordChange, passwordExpiryWarningPolicy);
			return agAuthPoint;
		}

		// builds an IEnumerable of AuthMethod objects from the given settings
		private static IEnumerable<AuthMethod> buildAuthenticationMethods(Dictionary<string, string> settings)
		{
			// A HashSet collects the methods, so the order of the result is not guaranteed to
			// match the configured order.
			var authMethodList = new HashSet<AuthMethod>();

			// Built once and shared by every method created below, null when no second factor is
			// configured.
			TwoFactorAuthMethod twoFactorAuthParams = buildTwoFactor(settings);

			bool useIntegratedAuthForSingleSignOn = false;
			// When on, single sign-on authenticates to the ICA server with Kerberos pass-through
			// instead of plain pass-through.
			string integratedAuth = GetSettingAsString(settings, ConfigurationKeys.ConfKey_EnableKerberosToMPS);
			if (integratedAuth != null)
			{
				useIntegratedAuthForSingleSignOn = parseOnOff(integratedAuth);
			}

			bool isDomainRestricted = false;
			string restrictDomains = GetSettingAsString(settings, ConfigurationKeys.ConfKey_RestrictDomains);
			if (restrictDomains != null)
			{
				isDomainRestricted = parseOnOff(restrictDomains);
			}

			// Credential format defaults to ALL when the key is absent.
			var credentialFormat = CredentialFormat.ALL;
			string cf = GetSettingAsString(settings, ConfigurationKeys.ConfKey_CredentialFormat);
			if (cf != null)
			{
				credentialFormat = parseCredentialFormat(cf);
			}

			string loginDomains = GetSettingAsString(settings, ConfigurationKeys.ConfKey_LoginDomains);
			// Missing keys give empty lists here, because parseStringList treats null as an empty
			// string.
			List<string> domains = parseStringList(loginDomains);

			string upnSuffixes = GetSettingAsString(settings, ConfigurationKeys.ConfKey_UPNSuffixes);
			List<string> suffixes = parseStringList(upnSuffixes);

			// An absent or empty AuthenticationMethods setting means EXPLICIT only.
			string[] methodAuthMethods = validateAuthMethods(settings);

			// Each entry is trimmed before comparison, so "Explicit, Anonymous" works; an empty
			// entry, as in "Explicit,", matches nothing and throws.
			foreach (String methodAuthMethod in methodAuthMethods.Select(a => a.Trim()))
			{
				AuthMethod authMethod;
				if (Strings.EqualsIgnoreCase(ConfigurationKeys.AuthenticationTypeKey_Explicit, methodAuthMethod))
				{
					authMethod = parseExplicitAuth(settings);
					// Only the SecurID second factor with password integration enabled triggers
					// the extra checks below.
					if (twoFactorAuthParams is SecurIDAuth && ((SecurIDAuth)twoFactorAuthParams).getUsePasswordIntegration())
					{
						if (authMethod is ExplicitNDSAuth)
						{
							// if securid is set to password integration then a novell install should not be allowed to be the display of functionality is incorrect for this combination
							throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidPasswordIntegrationMessage());
						}
						// parseExplicitAuth returns either NDS or UDP auth, and NDS has just been
						// rejected, so this cast always meets a UDP method.
						var udpAuth = (ExplicitUDPAuth)authMethod;

						// when PasswordIntegration is ON, Change password will be initiated after expiring.
						// so, replacing ALWAYS with EXPIRED_ONLY in this case
						if (AllowChangePassword.ALWAYS.Equals(udpAuth.getPasswordChangePolicy()))
						{
							// With password integration on, a configured ALWAYS is downgraded to
							// EXPIRED_ONLY; NEVER and EXPIRED_ONLY stay as they are.
							udpAuth.setPasswordChangePolicy(AllowChangePassword.EXPIRED_ONLY);
						}
					}
				}
				else if (Strings.EqualsIgnoreCase(ConfigurationKeys.AuthenticationTypeKey_Anonymous, methodAuthMethod))
				{
					// Anonymous users are passed to the ICA server as anonymous.
					authMethod = new AnonymousAuth();
					authMethod.setAuthToICAServer(IcaAuthType.ANONYMOUS);
				}
				else if (Strings.EqualsIgnoreCase(ConfigurationKeys.AuthenticationTypeKey_CertificateSingleSignOn, methodAuthMethod))
				{
					// Certificate single sign-on uses the integrated method type but passes smart
					// card credentials through to the ICA server and records its own WI auth type.
					authMethod = new IntegratedAuth();
					authMethod.setAuthToICAServer(IcaAuthType.SMARTCARD_PASSTHROUGH);
					authMethod.setWIAuthType(WIAuthType.CERTIFICATE_SINGLE_SIGN_ON);
				}
				else if (Strings.EqualsIgnoreCase(ConfigurationKeys.AuthenticationTypeKey_Certificate, methodAuthMethod))
				{
					authMethod = new SmartCardAuth();
					authMethod.setAuthToICAServer(IcaAuthType.SMARTCARD);
				}
				else if (Strings.EqualsIgnoreCase(ConfigurationKeys.AuthenticationTypeKey_SingleSignOn, methodAuthMethod))
				{
					authMethod = new IntegratedAuth();
					// The flag read above decides between Kerberos and plain pass-through for the
					// ICA server.
					authMethod.setAuthToICAServer(useIntegratedAuthForSingleSignOn ? IcaAuthType.KERBEROS_PASSTHROUGH : IcaAuthType.PASSTHROUGH);
				}
				else
				{
					// An unknown method name fails the whole build and the message names the
					// entry.
					throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetUnrecognizedAuthMethodMessage(methodAuthMethod));
				}
				// Every method gets the same two-factor object, which may be null.
				authMethod.setTwoFactorAuth(twoFactorAuthParams);
				// NDS and anonymous methods do not take the domain, UPN suffix and
				// credential-format settings.
				if (!(authMethod is ExplicitNDSAuth) && !(authMethod is AnonymousAuth))
				{
					authMethod.setDomainsRestricted(isDomainRestricted);
					authMethod.setDomains(domains);
					authMethod.setUPNSuffixes(suffixes);
					authMethod.setCredentialFormat(credentialFormat);
				}

				if (isDomainRestricted && authMethod is ExplicitUDPAuth)
				{
					var udpAuth = (ExplicitUDPAuth)authMethod;
					// Only when domains are restricted, the UDP method's domain selection is
					// reduced to those its isValidDomain accepts; this comes after the setters
					// above, so it runs on the fully configured object.
					var validDomains = udpAuth.getDomainSelection().Where(udpAuth.isValidDomain).ToList();
					udpAuth.setDomainSelection(validDomains);
				}

				authMethodList.Add(authMethod);
			}

			return authMethodList;
		}

		// builds an AuthenticationConfiguration from the given config settings
		public static void buildAuthenticationConfiguration(AuthenticationConfiguration cfg, Dictionary<string, string> settings)
		{
			// autologon
			string autologondefault = GetSettingAsString(settings, ConfigurationKeys.ConfKey_AutoLoginDefault);
			// Auto-login defaults to on when its key is absent, and so does the option to
			// customise it.
			bool autoLoginDefaultBool = true;
			if (autologondefault != null)
			{
				autoLoginDefaultBool = parseOnOff(autologondefault);
			}
			cfg.setAutoLoginDefault(autoLoginDefaultBool);

			// autologin customise
			string autologoncustomise = GetSettingAsString(settings, ConfigurationKeys.ConfKey_AllowCustomizeAutoLogin);
			bool autologonCustomiseBool = true;
			if (autologoncustomise != null)
			{
				autologonCustomiseBool = parseOnOff(autologoncustomise);
			}
			cfg.setAllowCustomizeAutoLogin(autologonCustomiseBool);

			string ebOn = GetSettingAsString(settings, ConfigurationKeys.ConfKey_HideAccountLockedDisabledErrors);
			if (ebOn != null)
			{
				// Applied only when present, so the existing setting stays otherwise.
				cfg.setHideAccountLockedDisabledErrors(parseOnOff(ebOn, ConfigurationKeys.ConfKey_HideAccountLockedDisabledErrors));
			}

			// Building the auth point can throw, for example for an unknown point type or a
			// missing gateway URL, after the auto-login values above have already been set on cfg.
			AuthPoint ap = buildAuthenticationPoint(settings);
			cfg.setAuthPoint(ap);

			string kcd = GetSettingAsString(settings, ConfigurationKeys.ConfKey_KCDEnabled);
			if (kcd != null)
			{
				// Kerberos delegation changes only when its key is present.
				cfg.KerberosDelegation = parseOnOff(kcd, ConfigurationKeys.ConfKey_KCDEnabled);
			}
		}

		private static string GetSettingAsString(Dictionary<string, string> settings, string name)
		{
			// Keys are upper-cased before lookup, so the dictionary must hold upper-case keys;
			// callers throughout treat a null result as "not configured".
			string key = name.ToUpper();
			string value = settings.GetOrDefault(key);
			return value;
		}

		private static string[] validateAuthMethods(Dictionary<string, string> settings)
		{
			string authenticationMethods = GetSettingAsString(settings, ConfigurationKeys.ConfKey_AuthenticationMethods);
			if (string.IsNullOrEmpty(authenticationMethods))
			{
				// A missing or empty value falls back to the single method EXPLICIT.
				authenticationMethods = "EXPLICIT";
			}
			// Returns the raw comma-split entries; trimming and recognition happen in
			// buildAuthenticationMethods.
			var methods = authenticationMethods.Split(',');
			return methods;
		}

		public static CredentialFormat parseCredentialFormat(string str)
		{
			if (str == null)
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidCredentialFormatMessage("<null>"));
			}
			// A name that CredentialFormat.fromString does not recognise yields null, which is
			// reported with the original text.
			CredentialFormat sessionCredentialType = CredentialFormat.fromString(str);

			if (sessionCredentialType == null)
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidCredentialFormatMessage(str));
			}
			return sessionCredentialType;
		}

		public static void buildDiagnosticLoggerConfiguration(DiagnosticLoggerConfiguration cfg, Dictionary<string, string> settings)
		{
			// Both logging limits must be zero or more, which also makes the cast to uint keep the
			// value unchanged.
			ProcessOptionalIntSetting(settings, ConfigurationKeys.ConfKey_DuplicateLogInterval,
				interval => cfg.DuplicateLogInterval = (uint)interval,
				_ => global::config.config.CommonStringsLocaliser.GetInvalidLogIntervalFormatMessage(),
				IsNonNegative);

			ProcessOptionalIntSetting(settings, ConfigurationKeys.ConfKey_DuplicateLogLimit,
				logLimit => cfg.DuplicateLogLimit = (uint)logLimit, 
				_ => global::config.config.CommonStringsLocaliser.GetInvalidLogLimitMessage(),
				IsNonNegative);
		}

		// builds an AccountSelfServiceConfiguration from the given config settings
		public static void buildAccountSelfServiceConfiguration(AccountSelfServiceConfiguration cfg, Dictionary<string, string> settings)
		{
			string selfServiceUrl = GetSettingAsString(settings, ConfigurationKeys.ConfKey_AccountSelfServiceUrl);
			string allowUserUnlock = GetSettingAsString(settings, ConfigurationKeys.ConfKey_AllowUserAccountUnlock);
			string allowUserReset = GetSettingAsString(settings, ConfigurationKeys.ConfKey_AllowUserPasswordReset);

			// Both self-service options default to off when their keys are absent.
			var allowAccountUnlock = false;
			bool allowPasswordReset = false;
			if (allowUserUnlock != null)
			{
				allowAccountUnlock = parseOnOff(allowUserUnlock);
			}

			if (allowUserReset != null)
			{
				allowPasswordReset = parseOnOff(allowUserReset);
			}

			// only check the service URL if either AllowAccountUnlock or AllowPasswordReset is enabled
			if (allowAccountUnlock || allowPasswordReset)
			{
				if (selfServiceUrl == null)
				{
					throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetNoSelfServiceUrlMessage());
				}
				if (!IsWellFormedAbsoluteUrl(selfServiceUrl, Uri.UriSchemeHttp, Uri.UriSchemeHttps))
				{
					throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidSelfServiceUrlMessage(selfServiceUrl));
				}
			}
			else
			{
				// When both options are off, any configured URL is dropped so the stored base URL
				// is null.
				selfServiceUrl = null;
			}

			cfg.setAllowAccountUnlock(allowAccountUnlock);
			cfg.setAllowPasswordReset(allowPasswordReset);
			cfg.setServiceBaseURL(selfServiceUrl);
		}

		public static void buildWISettings(WIConfiguration cfg, Dictionary<string, string> settings)
		{
			// Each WI option is applied only when its key is present.
			string configSetting = GetSettingAsString(settings, ConfigurationKeys.ConfKey_AllowCustomizeSettings);
			if (configSetting != null)
			{
				cfg.AllowCustomizeSettings = parseOnOff(configSetting);
			}

			configSetting = GetSettingAsString(settings, ConfigurationKeys.ConfKey_KioskMode);
			if (configSetting != null)
			{
				cfg.KioskMode = parseOnOff(configSetting);
			}

			configSetting = GetSettingAsString(settings, ConfigurationKeys.ConfKey_EnablePassthroughURLs);
			if (configSetting != null)
			{
				cfg.EnablePassthroughURLs = parseOnOff(configSetting);
			}

			// The multi-launch timeout has no range check, so any int, zero or negative included,
			// is accepted.
			ProcessOptionalIntSetting(
				settings, 
				ConfigurationKeys.ConfKey_MultiLaunchTimeout,
				multiLaunchTimeout => cfg.MultiLaunchTimeout = multiLaunchTimeout,
				global::config.config.CommonStringsLocaliser.GetInvalidMultiLaunchTimeoutMessage);

			configSetting = GetSettingAsString(settings, ConfigurationKeys.ConfKey_WebSessionTimeout);
			if (configSetting != null)
			{
				try
				{
					// Int32.Parse accepts surrounding whitespace; any parse failure, including
					// overflow, is reported as an invalid web session timeout.
					cfg.WebSessionTimeout = Int32.Parse(configSetting);
				}
				catch (Exception)
				{
					throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidWebSessionTimeoutMessage(configSetting));
				}
			}

			configSetting = GetSettingAsString(settings, ConfigurationKeys.ConfKey_AutoLaunchDesktop);
			if (configSetting != null)
			{
				cfg.AutoLaunchDesktop = parseOnOff(configSetting, ConfigurationKeys.ConfKey_AutoLaunchDesktop);
			}

			configSetting = GetSettingAsString(settings, ConfigurationKeys.ConfKey_IcaFileSigning);
			if (configSetting != null)
			{
				// The thumbprint and hash-algorithm checks below run whenever the signing key is
				// present, whether its value is on or off.
				cfg.IcaFileSigningEnabled = parseOnOff(configSetting, ConfigurationKeys.ConfKey_IcaFileSigning);

				var icaFileThumbPrint = GetSettingAsString(settings, ConfigurationKeys.ConfKey_IcaFileThumbPrint);
				
				if (icaFileThumbPrint != null)
				{
					cfg.IcaFileSigningThumbPrint = icaFileThumbPrint;
				}
				else if (Strings.EqualsIgnoreCase(configSetting, "On"))
				{
					// The thumbprint is required only when the value is "On" without surrounding
					// spaces; when it is off, a missing thumbprint is allowed.
					throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetNoIcaFileSigningCertificateThumbprintMessage());
				}

				var hashAlgorithm = GetSettingAsString(settings, ConfigurationKeys.ConfKey_IFSHashAlgorithm);
				var algorithm = IcaFileSigningHashAlgorithm.fromString(hashAlgorithm);
				if (algorithm != null)
				{
					cfg.IcaFileSigningHashAlgorithm = algorithm;
				}
				else
				{
					// A hash algorithm that fromString cannot map throws, and the message quotes
					// the configured value, which may be null.
					throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidIcaFileSigningHashAlgorithmMessage(hashAlgorithm));
				}
			}

			configSetting = GetSettingAsString(settings, ConfigurationKeys.ConfKey_AllowDisplayInFrames);
			if (configSetting != null)
			{
				cfg.AllowDisplayInFrames = parseOnOff(configSetting, ConfigurationKeys.ConfKey_AllowDisplayInFrames);
			}
		}

		// Extracts an SG connection route from the given config settings.  No argument checking
		// is done on the input.
		public static SGConnectionRoute buildSGRoute(Dictionary<string, string> settings, string routeType, bool allowDynamicGateways)
		{
			// read in and validate the server and port
			string server = GetTrimmedStringSetting(settings, ConfigurationKeys.ConfKey_CSG_Server);
			// The gateway server must be present and non-empty after trimming.
			if (string.IsNullOrEmpty(server))
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetNoSGServerAndPortMessage());
			}

			// The port is optional and null when absent; a non-integer value throws.
			int? sgPort = GetIntSetting(settings, ConfigurationKeys.ConfKey_CSG_ServerPort, _ => global::config.config.CommonStringsLocaliser.GetInvalidSGPortMessage());

			// validate the STA URLs
			var staUrlsFromConfigFile = GetMultipleSettingValues(settings, ConfigurationKeys.ConfKey_CSG_STA_URL).Select(CleanStaUrlFromConfigFile);
			// staUrlsFromConfigFile is a lazy query, so this count and the AddRange below each
			// perform the lookups and URL validation again on the same settings.
			if (staUrlsFromConfigFile.Count() == 0)
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetNoStaurlMessage());
			}

			var staGroup = new STAGroup();
			// One STA element is created for each numbered STA URL, in key order.
			staGroup.StaURLs.AddRange(staUrlsFromConfigFile.Select(item => new STAElement { StaUrl = item }));
			// Load balancing across STAs is off unless configured.
			staGroup.UseLoadBalancing = GetOnOffSetting(settings, ConfigurationKeys.ConfKey_EnableSTALoadBalancing, false);

			var staBypassDuration = GetLongSetting(settings, ConfigurationKeys.ConfKey_BypassFailedSTADuration, () => global::config.config.CommonStringsLocaliser.GetInvalidBypassDurationMessage());
			if (staBypassDuration.HasValue)
			{
				// The bypass duration is configured in minutes, for example 10 gives a TimeSpan of
				// ten minutes.
				staGroup.BypassDuration = TimeSpan.FromMinutes(staBypassDuration.Value);
			}

			// The STA client is created from the fully populated group, so all STA settings must
			// be applied before this call.
			IStaClient staClient = WingStaClientUtilities.GetWingStaClient(staGroup);

			var sgConnectionRoute = new SGConnectionRoute(server, sgPort, staClient)
			{
				UseSessionReliability = GetOnOffSetting(settings, ConfigurationKeys.ConfKey_CSG_EnableSessionReliability, false),
				UseTwoTickets = GetOnOffSetting(settings, ConfigurationKeys.ConfKey_CSG_UseTwoTickets, false)
			};

			if (sgConnectionRoute.UseTwoTickets && !sgConnectionRoute.UseSessionReliability)
			{
				// Two tickets require session reliability; enabling two tickets without it fails,
				// and the message names both keys.
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetTwoTicketsMisconfiguredMessage(ConfigurationKeys.ConfKey_CSG_UseTwoTickets, ConfigurationKeys.ConfKey_CSG_EnableSessionReliability));
			}

			// Get the internal connection route - this can be either a normal or alternate route
			// (that is, use the internal DMZ mapping or the inverse), or a translation map.

			// The connection route can be specified implicitly within an enclosing client
			// address map
			string internalRoute = routeType.ToUpper().Trim();

			// SGALTERNATE routes to the alternate address inside the DMZ, SGTRANSLATED uses the
			// internal server address map, and other SG keywords leave InternalRoute unset.
			if (internalRoute == "SGALTERNATE")
			{
				sgConnectionRoute.InternalRoute = new SimpleConnectionRoute { UseAlternateAddress = true };
			}
			else if (internalRoute == "SGTRANSLATED")
			{
				// get the server translation map
				string translationMap = GetSettingAsString(settings, ConfigurationKeys.ConfKey_InternalServerAddressMap);
				// parseAddressTranslationMap throws when the internal server address map key is
				// absent.
				sgConnectionRoute.InternalRoute = parseAddressTranslationMap(translationMap);
			}

			return sgConnectionRoute;
		}

		private static string CleanStaUrlFromConfigFile(string rawStaUrl)
		{
			// STA URLs are trimmed and must be absolute http or https; the error quotes the
			// untrimmed value.
			string staUrl = rawStaUrl.Trim();
			if (!IsWellFormedAbsoluteUrl(staUrl, Uri.UriSchemeHttp, Uri.UriSchemeHttps))
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidStaurlMessage(rawStaUrl));
			}

			return staUrl;
		}

		// Initialize the App Access Methods
		public static void buildAppAccessMethodConfiguration(AppAccessMethodConfiguration cfg, ClientDeploymentConfiguration clientDeploymentConfiguration, Dictionary<string, string> settings)
		{
			string appAccessMethods = GetSettingAsString(settings, ConfigurationKeys.ConfKey_AppAccessMethod);

			if (appAccessMethods == null)
			{
				// With no AppAccessMethod key, remote access alone is enabled.
				cfg.addAppAccessMethod(AppAccessMethod.REMOTE);
			}
			else
			{
				// Each comma-separated element is trimmed and mapped by parseAppAccessMethod; an
				// unknown name throws and names the key.
				var result = appAccessMethods.Split(',');
				foreach (var element in result)
				{
					cfg.addAppAccessMethod(parseAppAccessMethod(element, ConfigurationKeys.ConfKey_AppAccessMethod));
				}
			}

			// "Auto" is set first so it remains when the key is absent or blank.
			cfg.setRADESessionUrl("Auto");
			string radeSessionUrl = GetSettingAsString(settings, ConfigurationKeys.ConfKey_RADESessionURL);
			if (radeSessionUrl != null)
			{
				radeSessionUrl = radeSessionUrl.Trim();
				// A whitespace-only value is treated like an absent one and keeps "Auto".
				if (radeSessionUrl.Length != 0)
				{
					if (!Strings.EqualsIgnoreCase("Auto", radeSessionUrl))
					{
						// Values other than "Auto" must be absolute URLs, with any scheme allowed
						// since no scheme list is passed.
						if (!IsWellFormedAbsoluteUrl(radeSessionUrl))
						{
							throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidRadeSessionUrlMessage());
						}
					}

					cfg.setRADESessionUrl(radeSessionUrl);
				}
			}

			//When AppAccessMethod is both Local and Remote, Local should be always chosen.
			if (clientDeploymentConfiguration != null
				&& cfg.isEnabledAppAccessMethod(AppAccessMethod.STREAMING)
				&& cfg.isEnabledAppAccessMethod(AppAccessMethod.REMOTE)
			)
			{
				// When both streaming and remote are enabled, the client list is cleared and
				// replaced by LOCAL_ICA alone.
				clientDeploymentConfiguration.getEnabledClients().Clear();
				clientDeploymentConfiguration.addEnabledClient(MPSClientType.LOCAL_ICA);
			}
		}

		public static TwoFactorAuthMethod buildTwoFactor(Dictionary<string, string> settings)
		{
			// Returns null for no second factor, so callers must handle a null result.
			var twofactor = GetSettingAsString(settings, ConfigurationKeys.ConfKey_AdditionalExplicitAuthentication);
			if (twofactor == null)
			{
				return null;
			}

			// Upper-casing makes every comparison below case-insensitive and is also the form
			// passed to the generic fallback.
			twofactor = twofactor.ToUpper();

			// Blank text or NONE means no second factor, the same as an absent key.
			if (Strings.IsEmptyOrWhitespace(twofactor) || (twofactor == "NONE"))
			{
				return null;
			}

			if (twofactor == "SAFEWORD")
			{
				return new SafeWordAuth();
			}

			if (twofactor == "SECURID")
			{
				var secureId = new SecurIDAuth();

				string passwordIntegration = GetSettingAsString(settings, ConfigurationKeys.ConfKey_TwoFactorPasswordIntegration);
				if (passwordIntegration != null)
				{
					secureId.setUsePasswordIntegration(parseOnOff(passwordIntegration));
				}

				string fullyQualifiedUserNames = GetSettingAsString(settings, ConfigurationKeys.ConfKey_TwoFactorUseFullyQualifiedUserNames);
				if (fullyQualifiedUserNames != null)
				{
					secureId.setUseFullyQualifiedUsernames(parseOnOff(fullyQualifiedUserNames));
				}
				// SecurID options are applied only when their keys are present.
				return secureId;
			}

			if (twofactor == "RADIUS")
			{
				// RADIUS raises NotImplementedException rather than ConfigurationException, so
				// callers that catch only configuration errors will not catch it.
				throw new NotImplementedException("radius");
			}

			// Any other name becomes a generic two-factor method carrying the upper-cased name.
			return new TwoFactorAuthMethod(twofactor);
		}

		// parses an Explicit Authentication Subtype from the given input.
		public static ExplicitAuth parseExplicitAuth(Dictionary<string, string> settings)
		{
			string loginType = GetSettingAsString(settings, ConfigurationKeys.ConfKey_LoginType);
			if (String.IsNullOrEmpty(loginType))
			{
				// A missing or empty login type means DEFAULT, which gives the UDP method.
				loginType = "DEFAULT";
			}

			string str = loginType.ToUpper().Trim();

			if (str.Equals("NDS"))
			{
				return CreateExplicitNDSAuth(settings);
			}
			if (str.Equals("DEFAULT"))
			{
				return CreateExplicitUDPAuth(settings);
			}
			else
			{
				// Only NDS and DEFAULT are accepted once the value has been trimmed and
				// upper-cased.
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetUnrecognizedLoginTypeMessage());
			}
		}

		private static ExplicitAuth CreateExplicitUDPAuth(Dictionary<string, string> settings)
		{
			var auth = new ExplicitUDPAuth();

			string passwordChange = GetSettingAsString(settings, ConfigurationKeys.ConfKey_AllowUserPasswordChange);
			if (passwordChange != null)
			{
				// Without the key, the UDP method keeps its own default password-change policy.
				auth.setPasswordChangePolicy(parseAllowChangePassword(passwordChange));
			}

			string showWarning = GetSettingAsString(settings, ConfigurationKeys.ConfKey_ShowPasswordExpiryWarning);
			string warningPeriod = GetSettingAsString(settings, ConfigurationKeys.ConfKey_PasswordExpiryWarningPeriod);
			// The warning policy is always set, from strings that may be null.
			auth.setPasswordExpiryWarnPolicy(new PasswordExpiryWarningPolicy(showWarning, warningPeriod));

			string hideDomainField = GetSettingAsString(settings, ConfigurationKeys.ConfKey_HideDomainField);
			if (hideDomainField != null)
			{
				auth.setDomainFieldHidden(parseOnOff(hideDomainField));
			}

			string domainSelection = GetSettingAsString(settings, ConfigurationKeys.ConfKey_DomainSelection);
			List<string> domains = parseStringList(domainSelection);
			// Domain selection drops blanks and case-insensitive duplicates, keeping the first
			// spelling: "Dom, dom, Other" gives Dom and Other.
			auth.setDomainSelection(removeDuplicates(domains));

			return auth;
		}

		private static ExplicitAuth CreateExplicitNDSAuth(Dictionary<string, string> settings)
		{
			var auth = new ExplicitNDSAuth();

			// pw change

			string passwordChange = GetSettingAsString(settings, ConfigurationKeys.ConfKey_AllowUserPasswordChange);
			if (passwordChange != null)
			{
				auth.setPasswordChangePolicy(parseAllowChangePassword(passwordChange));
			}

			// tree name
			string treeName = GetSettingAsString(settings, ConfigurationKeys.ConfKey_NDSTreeName);
			if (treeName == null)
			{
				// NDS needs a tree name; its absence fails the configuration.
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetNoNdsTreeNameMessage());
			}
			auth.setTreeName(treeName.Trim());

			string contexts = GetSettingAsString(settings, ConfigurationKeys.ConfKey_PreferredContext);
			if (contexts != null)
			{
				// Contexts are trimmed but not filtered, so "a,,b" adds an empty context between a
				// and b.
				var confContexts = contexts.Split(',');
				foreach (string context in confContexts)
				{
					auth.addContext(context.Trim());
				}
			}

			// servers
			string ndsServers = GetSettingAsString(settings, ConfigurationKeys.ConfKey_NDSContextLookupServers);
			if (ndsServers != null)
			{
				var confServers = ndsServers.Split(',');
				foreach (string server in confServers.Select(s => s.Trim()))
				{
					if (!(server.ToLower().StartsWith("ldap://") || server.ToLower().StartsWith("ldaps://")))
					{
						throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidNdsServerNameMessage(server));
					}
					auth.addServer(server);
				}
			}

			// load balancing
			string loadBalancing = GetSettingAsString(settings, ConfigurationKeys.ConfKey_NDSContextLookupLoadbalancing);
			if (loadBalancing != null)
			{
				// Load balancing across lookup servers changes only when its key is present.
				auth.setUseLoadBalancing(parseOnOff(loadBalancing));
			}

			return auth;
		}

		// Extracts an address condition from the given string (in the format of the client address map settings).
		// The input string takes the form:
		//
		//     <Addr>/<Mask>
		//
		// Where Addr and Mask are IP addresses.
		//
		// returns an AddressCondition object; throws a ConfigurationException if str is not a valid Address Condition definition.
		public static AddressCondition parseAddressCondition(string str)
		{
			if (str == null)
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetNoAddressConditionMessage());
			}

			AddressCondition ac;

			// Only the Addr/Mask form is supported; a condition without "/" is rejected further
			// down.
			bool addressMask = str.IndexOf("/") != -1;
			if (addressMask)
			{
				// get the two address components and create an AddressMaskCondition from them
				var conditionComponents = str.Split('/');

				if ((conditionComponents.Length != 2) || (conditionComponents[0].Trim().Length == 0) || (conditionComponents[1].Trim().Length == 0))
				{
					throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidAddressConditionMessage(str));
				}

				string condAddr = conditionComponents[0].Trim();
				string condAddrMask = conditionComponents[1].Trim();

				try
				{
					ac = new AddressMaskCondition(new IPv4Address(condAddr), new IPv4Address(condAddrMask));
				}
				catch (ArgumentException)
				{
					throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidAddressConditionMessage(str));
				}
			}
			else
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidAddressConditionMessage(str));
			}

			return ac;
		}

		// Extracts an address translation map from the given string (in the format of the server address map settings).
		// The map string takes the form:
		//
		//    fromAddr,toAddr,fromAddr,toAddr...
		//
		// The string is a list of substitutions.  If the from address of a "substitution" is matched then its "to" address
		// is used instead.
		//
		// returns an AddressTranslationMap object describing the translations given by str.
		public static AddressTranslationMap parseAddressTranslationMap(string str)
		{
			if (str == null)
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetNoAddressTranslationMapMessage());
			}

			var elements = str.Split(',');
			if ((elements.Length % 2) != 0)
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidAddressTranslationMapMessage(str));
			}

			var map = new AddressTranslationMap();

			for (var n = 0; n < elements.Length; n += 2)
			{
				// translation entries are of the form: fromAddr,toAddr with possible whitespace
				// before or after the addresses.
				ServiceAddress fromAddr = parseServiceAddress(elements[n]);
				ServiceAddress toAddr = parseServiceAddress(elements[n + 1]);

				// Rules keep the order in which they appear in the string.
				var atr = new AddressTranslationRule(fromAddr, toAddr);
				map.AppendRule(atr);
			}

			return map;
		}

		// Extracts an MPS connection addressing type from a String.
		// Takes a string of one of: DNS, DNS-PORT, IPv4, or IPv4-PORT.  Returns
		// the corresponding MPSAddressingType object.
		public static MPSAddressingType parseAddressResolutionType(string str)
		{
			if (str == null)
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetNoAddressTypeMessage());
			}

			// Trimmed and upper-cased, so "ipv4-port" and " IPv4-PORT " give the same result.
			string val = str.Trim().ToUpper();

			if (val == "DNS")
			{
				return MPSAddressingType.DNS;
			}
			else if (val == "DNS-PORT")
			{
				return MPSAddressingType.DNS_PORT;
			}
			else if (val == "IPV4")
			{
				return MPSAddressingType.IPv4;
			}
			else if (val == "IPV4-PORT")
			{
				return MPSAddressingType.IPv4_PORT;
			}
			else
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidAddressTypeMessage(str));
			}
		}

		public static SSLConnectionMode parseSSLConnectionMode(string str)
		{
			if (str == null)
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetNoSslConnModeMessage());
			}

			string val = str.Trim().ToUpper();

			// SSL with a null cipher suite allows any cipher.
			if (val == "SSL-ANYCIPHERS")
			{
				return new SSLConnectionMode(SSLProtocol.SSL, null);
			}

			if (val == "TLS-GOVCIPHERS")
			{
				return new SSLConnectionMode(SSLProtocol.TLS, CipherSuite.GOV);
			}

			// Both parts null means protocol detection with any cipher.
			if (val == "DETECT-ANYCIPHERS")
			{
				return new SSLConnectionMode(null, null);
			}

			throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidSslConnModeMessage(str));
		}

		public static ProxyType parseProxyType(string str)
		{
			if (str == null)
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetNoProxyTypeMessage());
			}

			// SECURE is checked before the generic lookup as another name for HTTPS.
			if (str.Trim().ToUpper() == "SECURE")
			{
				return ProxyType.HTTPS;
			}

			// Other names are trimmed and resolved by ProxyType.FromString; null means unknown and
			// throws.
			ProxyType proxyType = ProxyType.FromString(str.Trim());
			if (proxyType == null)
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidProxyTypeMessage(str));
			}

			return proxyType;
		}

		public static KeyPassthroughOption parseKeyPassthrough(string str)
		{
			if (str == null)
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetNoKeyPassthroughOptionMessage());
			}
			// The trimmed text is resolved by fromString, and a null result is reported with the
			// original text.
			KeyPassthroughOption keyPassthroughOption = KeyPassthroughOption.fromString(str.Trim());

			if (keyPassthroughOption == null)
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidKeyPassthroughOptionMessage(str));
			}
			return keyPassthroughOption;
		}

		public static ReconnectOption parseReconnectOption(string str)
		{
			if (str == null)
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetNoReconnectOptionMessage());
			}

			ReconnectOption reconnectOption = ReconnectOption.fromString(str.Trim());

			if (reconnectOption == null)
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidReconnectOptionMessage(str));
			}
			return reconnectOption;
		}

		public static MPSClientType parseMPSClientType(string str)
		{
			if (str == null)
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetNoClientTypeMessage());
			}

			// Same pattern as the other enum-style parsers: trim, look up, and throw if nothing
			// matches.
			MPSClientType clientType = MPSClientType.fromString(str.Trim());

			if (clientType == null)
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidClientTypeMessage(str));
			}

			return clientType;
		}

		public static int parseHighColorIconSize(string str)
		{
			if (str == null)
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetNoHighColorIconSizeMessage());
			}
			// Upper-casing lets "none" match NONE; only NONE, 16, 32 and 48 are accepted.
			var size = str.ToUpper().Trim();

			if (size == "NONE")
			{
				return HighColorIcons.SIZE_NONE;
			}
			else if (size == "16")
			{
				return HighColorIcons.SIZE_16;
			}
			else if (size == "32")
			{
				return HighColorIcons.SIZE_32;
			}
			else if (size == "48")
			{
				return HighColorIcons.SIZE_48;
			}
			else
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidHighColorIconSizeMessage(str));
			}
		}


		// Extracts an application access method from the given string.
		// Takes one of the preset string values and returns the corresponding
		// AppAccessMethod. This is primarily used to parse values for AppAccessMethod
		// configuration key values. For example the configuration key value of REMOTE
		// will return a com.obrotro.wing.types.AppAccessMethod.REMOTE type.
		//
		// returns the corresponding AppAccessMethod object
		// throws ConfigurationException if the given value is not found
		public static AppAccessMethod parseAppAccessMethod(string str, string configKey)
		{
			if (str == null)
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetNoClientTypeMessage());
			}

			// The value is trimmed first, so " Streaming" resolves the same as "Streaming".
			var appAccessMethod = AppAccessMethod.fromString(str.Trim());

			if (appAccessMethod == null)
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidAppAccessMethodMessage(str, configKey));
			}

			return appAccessMethod;
		}

		public static AllowChangePassword parseAllowChangePassword(string str)
		{
			if (str == null)
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetNoACPMessage());
			}
			// Accepts ALWAYS, EXPIRED-ONLY (with a hyphen) or NEVER, in any case.
			string val = str.ToUpper().Trim();

			if (val == "ALWAYS")
			{
				return AllowChangePassword.ALWAYS;
			}
			else if (val == "EXPIRED-ONLY")
			{
				return AllowChangePassword.EXPIRED_ONLY;
			}
			else if (val == "NEVER")
			{
				return AllowChangePassword.NEVER;
			}
			else
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidACPMessage(str));
			}
		}

		public static PNAChangePasswordMethod parsePNAChangePasswordMethod(string str)
		{
			if (str == null)
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetNoPnacpMethodMessage());
			}

			// A name that fromString does not recognise is reported with the original text.
			PNAChangePasswordMethod method = PNAChangePasswordMethod.fromString(str.Trim());

			if (method == null)
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidPnacpMethodMessage(str));
			}

			return method;
		}


		// Extracts a Service Address from a string.
		public static ServiceAddress parseServiceAddress(string str)
		{
			// Null, empty or whitespace-only input throws before any parsing.
			if (Strings.IsEmptyOrWhitespace(str))
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetMissingServiceAddressMessage());
			}

			string addrAndPort = str.Trim();

			// Without a colon the whole trimmed text is the address, for example "server" gives an
			// address with no port.
			if (addrAndPort.IndexOf(":") == -1)
			{
				// Just an address, no port component
				return new ServiceAddress(addrAndPort);
			}

			// ":443" gives a port-only address; the port text must parse as an int.
			if (addrAndPort.StartsWith(":")){

				int port;
				if (!Int32.TryParse(addrAndPort.Substring(1), out port))
				{
					throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidServicePortMessage(addrAndPort));
				}

				return new ServiceAddress(port);
			}

			// A trailing colon with no port, as in "server:", gives the address alone.
			if (addrAndPort.EndsWith(":"))
			{
				return new ServiceAddress(addrAndPort.Substring(0, addrAndPort.Length - 1));
			}

			// "server:8080" splits into address "server" and port 8080; with several colons only
			// the first two parts are used.
			var addrAndPortComponents = addrAndPort.Split(':');

			// Convert the port to an integer
			int portNum;
			if (!Int32.TryParse(addrAndPortComponents[1], out portNum))
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidServicePortMessage(addrAndPort));
			}

			// Create and return the ServiceAddress
			string addr = addrAndPortComponents[0];
			return new ServiceAddress(addr, portNum);
		}

		/// <summary>
		/// Accepts ON, OFF or AUTO after trimming and upper-casing.
		/// </summary>
		public static TriState parseTriState(string str)
		{
			if (str == null)
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetNoTriStateMessage());
			}

			string val = str.ToUpper().Trim();
			if (BooleanOnValue.Equals(val))
			{
				return TriState.ON;
			}
			if (BooleanOffValue.Equals(val))
			{
				return TriState.OFF;
			}
			if ("AUTO".Equals(val))
			{
				return TriState.AUTO;
			}

			throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidTriStateMessage(str));
		}

		// convenience/wrapper method
		public static bool parseOnOff(string str)
		{
			// Without a key name, error messages do not say which setting was wrong.
			return parseOnOff(str, null);
		}

		// Extracts an on/off value from the given string.  If the input is malformed the method
		// throws a ConfigurationException.  On and off values are case-insensitive.
		public static bool parseOnOff(string str, string configKey)
		{
			// A null value throws, naming the key when one was given.
			if (str == null)
			{
				if (configKey == null)
				{
					throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetNoOnOffMessage());
				}
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetNoOnOffWithConfigKeyMessage(configKey));
			}

			// A null result means the text was neither on nor off, which throws below with or
			// without the key name.
			bool? result = ParseOnOffValue(str);
			if (result.HasValue)
			{
				return result.Value;
			}

			if (configKey == null)
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidOnOffMessage(str));
			}
			throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidOnOffWithConfigKeyMessage(str, configKey));
		}

		private static bool? ParseOnOffValue(string boolString)
		{
			// "On", " off " and "ON" are all recognised; anything else gives null.
			string val = boolString.ToUpper().Trim();
			if (BooleanOnValue.Equals(val))
			{
				return true;
			}
			if (BooleanOffValue.Equals(val))
			{
				return false;
			}

			return null;
		}

		public static InstallCaptionState parseInstallCaptionState(string str)
		{
			// The value is passed to fromString as given, without trimming.
			var state = InstallCaptionState.fromString(str);

			if (state == null)
			{
				throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidInstallCaptionStateMessage(str));
			}

			return state;
		}

		public static List<string> removeDuplicates(IEnumerable<string> input)
		{
			if (input == null)
			{
				return new List<string>();
			}

			// Blank entries are dropped, and Distinct with the case-insensitive comparer keeps the
			// first spelling of each name, so "A","a"," " gives "A".
			return input.Where(s => !Strings.IsEmptyOrWhitespace(s)).Distinct(new CaseInsensitiveComparer()).ToList();
		}

		public static List<string> parseStringList(string input)
		{
			// removes any empty strings
			return (input ?? "").Split(',').Select(t => t.Trim()).Where(str => str.Length > 0).ToList();
		}

		// Constructs an MultiFarmAuthOption based on a keyword.
		//
		// str Keyword identifying the MultiFarmAuth to use.
		public static MultiFarmAuthMode parseAuthModeOption(string str)
		{
			// Null or empty text means ALL.
			if (String.IsNullOrEmpty(str))
			{
				return MultiFarmAuthMode.ALL;
			}

			var val = str.ToUpper().Trim();

			if (val == "ANY")
			{
				return MultiFarmAuthMode.ANY;
			}

			if (val == "PRIMARY")
			{
				return MultiFarmAuthMode.PRIMARY;
			}

			if (val == "ALL")
			{
				return MultiFarmAuthMode.ALL;
			}

			throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidMultiFarmAuthenticationMessage(str));
		}

		public static RevocationPolicyTypes parseCertRevocationPolicyOption(string str)
		{
			// Null or empty means NoCheck, which is why the caller assigns the policy even when
			// the key is absent.
			if (String.IsNullOrEmpty(str))
			{
				return RevocationPolicyTypes.NoCheck;
			}

			var val = str.ToUpper().Trim();

			switch (val)
			{
				case "FULLCHECK":
					return RevocationPolicyTypes.FullCheck;
				case "MUSTCHECK":
					return RevocationPolicyTypes.MustCheck;
				case "NOCHECK":
					return RevocationPolicyTypes.NoCheck;
				case "NONETWORKACCESS":
					return RevocationPolicyTypes.NoNetAccess;
				default:
					throw new ConfigurationException(global::config.config.CommonStringsLocaliser.GetInvalidCertRevocationPolicyMessage(str));
			}
		}

		// Sets GlobalConfiguration.ClientTypes list based on application access methods.
		//
		// globalcfg GlobalConfiguration object to be updated
		// appAccessMethods AppAccessMethod list
		public static void setGlobalConfigurationClientTypes(GlobalConfiguration globalcfg, List<AppAccessMethod> appAccessMethods)
		{
			var clientTypes = new List<ClientType>();
			// if RDPREMOTEONLY is appAccessMethods list, do not include RADE or ICA clients
			if (appAccessMethods.Contains(AppAccessMethod.RDPREMOTEONLY))
			{
				// RDPREMOTEONLY overrides everything else: the only client type is RDP, even if
				// REMOTE or STREAMING are also listed.
				clientTypes.Add(ClientType.RDP);
				globalcfg.ClientTypes = clientTypes;
			}
			// otherwise, if Remote is in the appAccessMethods list, add REMOTE access methods and RDP
			else
			{
				// REMOTE adds ICA_30 then RDP, and STREAMING adds RADE, so [REMOTE, STREAMING]
				// gives ICA_30, RDP, RADE and an empty list gives no client types.
				if (appAccessMethods.Contains(AppAccessMethod.REMOTE))
				{
					clientTypes.Add(ClientType.ICA_30);
					clientTypes.Add(ClientType.RDP);
				}

				// if Streaming is in the appAccessMethods list, add RADE to the clientTypes list
				if (appAccessMethods.Contains(AppAccessMethod.STREAMING))
				{
					clientTypes.Add(ClientType.RADE);
				}

				globalcfg.ClientTypes = clientTypes;
			}
		}

		/// <summary>
		/// Returns false for null, empty or non-absolute text before any scheme check.
		/// </summary>
		private static bool IsWellFormedAbsoluteUrl(string url, params string[] allowedSchemes)
		{
			if (string.IsNullOrEmpty(url) || !Uri.IsWellFormedUriString(url, UriKind.Absolute))
			{
				return false;
			}

			// With no schemes given, any well-formed absolute URL passes.
			if (CollectionUtils.IsNullOrEmpty(allowedSchemes))
			{
				return true;
			}

			// The scheme is compared without regard to case against the allowed list.
			var urlScheme = new Uri(url, UriKind.Absolute).Scheme;
			return allowedSchemes.Contains(urlScheme, StringComparer.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Whole seconds, zero or more, become a TimeSpan: 90 gives 00:01:30, and a negative value
		/// throws.
		/// </summary>
		private static void ProcessLeasingExpiry(Dictionary<string, string> settings, string key, Action<TimeSpan> action)
		{ ProcessOptionalIntSetting(settings, key,
			 value => action.Invoke(TimeSpan.FromSeconds(value)),
			 global::config.config.CommonStringsLocaliser.GetInvalidDurationSeconds,
			 value => value >= 0);
		}

		/// <summary>
		/// Gives null for an absent key and otherwise the value with surrounding whitespace
		/// removed.
		/// </summary>
		private static string GetTrimmedStringSetting(Dictionary<string, string> settings, string key)
		{
			var configSetting = settings.GetOrDefault<string, string>(key.ToUpper());
			if (configSetting == null)
			{
				return null;
			}

			return configSetting.Trim();
		}

		/// <summary>
		/// An absent key gives the supplied default; a present one must be on or off, and an error
		/// names the key.
		/// </summary>
		private static bool GetOnOffSetting(Dictionary<string, string> settings, string key, bool defaultValue)
		{
			var configSetting = settings.GetOrDefault<string, string>(key.ToUpper());
			if (configSetting == null)
			{
				return defaultValue;
			}

			return parseOnOff(configSetting, key);
		}

		/// <summary>
		/// Parses a trimmed long, null when the key is absent; any parse failure throws with the
		/// message from the supplied callback.
		/// </summary>
		private static long? GetLongSetting(Dictionary<string, string> settings, string key, Func<string> formatErrorMessage)
		{
			var configSetting = settings.GetOrDefault<string, string>(key.ToUpper());
			if (configSetting == null)
			{
				return null;
			}

			try
			{
				return Int64.Parse(configSetting.Trim());
			}
			catch (Exception)
			{
				throw new ConfigurationException(formatErrorMessage());
			}
		}

		private static TimeSpan? GetTimeSpanSetting(Dictionary<string, string> settings, string key,
			Func<string, string> errorMessageGenerator, Predicate<TimeSpan> valueConstraint = null)
		{
			var configSetting = settings.GetOrDefault<string, string>(key.ToUpper());
			if (configSetting == null)
			{
				return null;
			}

			// The trimmed value must be a valid TimeSpan; the error message is built from the
			// untrimmed text.
			if (!TimeSpan.TryParse(configSetting.Trim(), out var value))
			{
				throw new ConfigurationException(errorMessageGenerator(configSetting));
			}

			// The optional constraint sees the parsed value, and a failure uses the same message
			// as a parse error.
			if (valueConstraint != null && !valueConstraint(value))
			{
				throw new ConfigurationException(errorMessageGenerator(configSetting));
			}

			return value;
		}

		private static int? GetIntSetting(Dictionary<string, string> settings, string key,
			Func<string, string> errorMessageGenerator, Predicate<int> valueConstraint = null)
		{
			var configSetting = settings.GetOrDefault<string, string>(key.ToUpper());
			if (configSetting == null)
			{
				return null;
			}

			// For example " 30 " gives 30, while "abc" or a number beyond int range throws with a
			// message built from the raw text.
			if (!int.TryParse(configSetting.Trim(), out var value))
			{
				throw new ConfigurationException(errorMessageGenerator(configSetting));
			}

			// A value that parses but fails the constraint is reported with the same message as a
			// parse error.
			if (valueConstraint != null && !valueConstraint(value))
			{
				throw new ConfigurationException(errorMessageGenerator(configSetting));
			}

			return value;
		}

		private static void ProcessOptionalTimeSpanSetting(Dictionary<string, string> settings, string key,
			Action<TimeSpan> successAction, Func<string, string> errorMessageGenerator, Predicate<TimeSpan> valueConstraint = null)
		{
			// The success action runs only when the key is present and valid, so an absent key
			// leaves the target untouched.
			var setting = GetTimeSpanSetting(settings, key, errorMessageGenerator, valueConstraint);
			if (setting.HasValue)
			{
				successAction(setting.Value);
			}
		}

		private static void ProcessOptionalIntSetting(Dictionary<string, string> settings, string key,
			Action<int> successAction, Func<string, string> errorMessageGenerator, Predicate<int> valueConstraint = null)
		{
			// Same pattern as the TimeSpan version: absent means no call, and bad input throws
			// before the action runs.
			var setting = GetIntSetting(settings, key, errorMessageGenerator, valueConstraint);
			if (setting.HasValue)
			{
				successAction(setting.Value);
			}
		}

		private static IEnumerable<string> GetMultipleSettingValues(Dictionary<string, string> settings, string keyPrefix)
		{
			// With prefix P it looks up P1, P2 and so on up to P256, upper-cased, and stops at the
			// first missing number, so P1 and P3 without P2 yields only P1's value.
			return Enumerable.Range(1, 256)
				.Select(i => settings.GetOrDefault(keyPrefix.ToUpper() + i))
				.TakeWhile(value => value != null);
		}

		/// <summary>
		/// Used as a constraint for counts and timeouts that must be at least one.
		/// </summary>
		private static bool IsGreaterThanZero(int value)
		{
			return value > 0;
		}

		/// <summary>
		/// Used as a constraint for values where zero is allowed.
		/// </summary>
		private static bool IsNonNegative(int value)
		{
			return value >= 0;
		}

		/// <summary>
		/// Input is upper-cased and trimmed before being compared with these keywords, so they must
		/// stay upper-case.
		/// </summary>
		public static readonly string BooleanOnValue = "ON";
		public static readonly string BooleanOffValue = "OFF";
		/// <summary>
		/// Compares names ignoring case, with null treated like an empty string; used for removing
		/// duplicate domain names.
		/// </summary>
		private class CaseInsensitiveComparer : IEqualityComparer<string>
		{
			public bool Equals(string x, string y)
			{
				x = x ?? "";
				y = y ?? "";

				return x.ToLower() == y.ToLower();
			}

			public int GetHashCode(string obj)
			{
				// Every string gets the same hash code, so hashing never separates two names and
				// Distinct decides each pair with Equals alone.
				return 12;
			}
		}
	}
}
