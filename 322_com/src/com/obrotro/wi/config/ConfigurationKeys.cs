namespace com.obrotro.wi.config
{
    /// <summary>
    /// The names of the site configuration settings the parsers read, and of the values some of
    /// them take.
    /// </summary>
    public static class ConfigurationKeys
    {
        // Setting names (looked up upper-cased).
        public const string ConfKey_AGAuthenticationMethod = "AGAuthenticationMethod";
        public const string ConfKey_AGEPromptPassword = "AGEPromptPassword";
        public const string ConfKey_AGEWebServiceURL = "AGEWebServiceURL";
        public const string ConfKey_AccountSelfServiceUrl = "AccountSelfServiceUrl";
        public const string ConfKey_AdditionalExplicitAuthentication = "AdditionalExplicitAuthentication";
        public const string ConfKey_AddressResolutionType = "AddressResolutionType";
        public const string ConfKey_AdvancedHealthCheck = "AdvancedHealthCheck";
        public const string ConfKey_AdvancedRadeRequestValidation = "AdvancedRadeRequestValidation";
        public const string ConfKey_AllowCustomizeAutoLogin = "AllowCustomizeAutoLogin";
        public const string ConfKey_AllowCustomizeSettings = "AllowCustomizeSettings";
        public const string ConfKey_AllowDisplayInFrames = "AllowDisplayInFrames";
        public const string ConfKey_AllowDynamicGateways = "AllowDynamicGateways";
        public const string ConfKey_AllowFontSmoothing = "AllowFontSmoothing";
        public const string ConfKey_AllowSpecialFolderRedirection = "AllowSpecialFolderRedirection";
        public const string ConfKey_AllowUserAccountUnlock = "AllowUserAccountUnlock";
        public const string ConfKey_AllowUserPasswordChange = "AllowUserPasswordChange";
        public const string ConfKey_AllowUserPasswordReset = "AllowUserPasswordReset";
        public const string ConfKey_AlternateAddressControl = "AlternateAddress";
        public const string ConfKey_AppAccessMethod = "AppAccessMethod";
        public const string ConfKey_ApplianceEmbeddedSmartCardSSO = "ApplianceEmbeddedSmartCardSSO";
        public const string ConfKey_ApplianceEmbeddedSmartCardSSOPinTimeout = "ApplianceEmbeddedSmartCardSSOPinTimeout";
        public const string ConfKey_ApplianceMultiDesktop = "ApplianceMultiDesktop";
        public const string ConfKey_AuthenticationMethods = "AuthenticationMethods";
        public const string ConfKey_AuthenticationPoint = "AuthenticationPoint";
        public const string ConfKey_AutoLaunchDesktop = "AutoLaunchDesktop";
        public const string ConfKey_AutoLoginDefault = "AutoLoginDefault";
        public const string ConfKey_BackgroundHealthCheckPollingPeriod = "BackgroundHealthCheckPollingPeriod";
        public const string ConfKey_BypassFailedSTADuration = "BypassFailedSTADuration";
        public const string ConfKey_CSG_EnableSessionReliability = "CSG_EnableSessionReliability";
        public const string ConfKey_CSG_STA_URL = "CSG_STA_URL";
        public const string ConfKey_CSG_Server = "CSG_Server";
        public const string ConfKey_CSG_ServerPort = "CSG_ServerPort";
        public const string ConfKey_CSG_UseTwoTickets = "CSG_UseTwoTickets";
        public const string ConfKey_CertRevocationPolicy = "CertRevocationPolicy";
        public const string ConfKey_ClientAddressMap = "ClientAddressMap";
        public const string ConfKey_ClientProxy = "ClientProxy";
        public const string ConfKey_CommunicationTimeout = "CommunicationTimeout";
        public const string ConfKey_ConnectionTimeout = "ConnectionTimeout";
        public const string ConfKey_CredentialFormat = "CredentialFormat";
        public const string ConfKey_DomainSelection = "DomainSelection";
        public const string ConfKey_DuplicateLogInterval = "DuplicateLogInterval";
        public const string ConfKey_DuplicateLogLimit = "DuplicateLogLimit";
        public const string ConfKey_EnableFTA = "EnableFTA";
        public const string ConfKey_EnableKerberosToMPS = "EnableKerberosToMPS";
        public const string ConfKey_EnablePassthroughURLs = "EnablePassthroughURLs";
        public const string ConfKey_EnableSTALoadBalancing = "EnableSTALoadBalancing";
        public const string ConfKey_FarmGroupSuffix = "Groups";
        public const string ConfKey_FarmPrefix = "Farm";
        public const string ConfKey_FilterByKeywordsExclude = "FilterByKeywordsExclude";
        public const string ConfKey_FilterByKeywordsInclude = "FilterByKeywordsInclude";
        public const string ConfKey_FilterByTypesInclude = "FilterByTypesInclude";
        public const string ConfKey_HideAccountLockedDisabledErrors = "HideAccountLockedDisabledErrors";
        public const string ConfKey_HideDomainField = "HideDomainField";
        public const string ConfKey_IFSHashAlgorithm = "IFSHashAlgorithm";
        public const string ConfKey_IcaFileSigning = "IcaFileSigning";
        public const string ConfKey_IcaFileThumbPrint = "IcaFileThumbPrint";
        public const string ConfKey_IgnoreClientProvidedClientAddress = "IgnoreClientProvidedClientAddress";
        public const string ConfKey_InternalServerAddressMap = "InternalServerAddressMap";
        public const string ConfKey_KCDEnabled = "KCDEnabled";
        public const string ConfKey_KioskMode = "KioskMode";
        public const string ConfKey_LeasingStatusExpiryFailed = "LeasingStatusExpiryFailed";
        public const string ConfKey_LeasingStatusExpiryLeasing = "LeasingStatusExpiryLeasing";
        public const string ConfKey_LeasingStatusExpiryPending = "LeasingStatusExpiryPending";
        public const string ConfKey_LoginDomains = "LoginDomains";
        public const string ConfKey_LoginType = "LoginType";
        public const string ConfKey_LogoffFederationService = "LogoffFederationService";
        public const string ConfKey_MultiFarmAuthenticationMode = "MultiFarmAuthenticationMode";
        public const string ConfKey_MultiLaunchTimeout = "MultiLaunchTimeout";
        public const string ConfKey_NDSContextLookupLoadbalancing = "NDSContextLookupLoadbalancing";
        public const string ConfKey_NDSContextLookupServers = "NDSContextLookupServers";
        public const string ConfKey_NDSTreeName = "NDSTreeName";
        public const string ConfKey_OverlayAutologonCredsWithTicket = "OverlayAutologonCredsWithTicket";
        public const string ConfKey_OverrideIcaClientname = "OverrideIcaClientname";
        public const string ConfKey_PNAChangePasswordMethod = "PNAChangePasswordMethod";
        public const string ConfKey_PasswordExpiryWarningPeriod = "PasswordExpiryWarningPeriod";
        public const string ConfKey_PooledSockets = "PooledSockets";
        public const string ConfKey_PreferredContext = "PreferredContext";
        public const string ConfKey_RADESessionURL = "RADESessionURL";
        public const string ConfKey_RequestICAClientSecureChannel = "RequestICAClientSecureChannel";
        public const string ConfKey_RequestedHighColorIcons = "RequestedHighColorIcons";
        public const string ConfKey_RequireLaunchReference = "RequireLaunchReference";
        public const string ConfKey_RestrictDomains = "RestrictDomains";
        public const string ConfKey_ServerAddressMap = "ServerAddressMap";
        public const string ConfKey_ServerCommunicationAttempts = "ServerCommunicationAttempts";
        public const string ConfKey_SetNoLoadBiasFlag = "SetNoLoadBiasFlag";
        public const string ConfKey_ShowDesktopViewer = "ShowDesktopViewer";
        public const string ConfKey_ShowPasswordExpiryWarning = "ShowPasswordExpiryWarning";
        public const string ConfKey_SuppressDuplicateResources = "SuppressDuplicateResources";
        public const string ConfKey_TwoFactorPasswordIntegration = "TwoFactorPasswordIntegration";
        public const string ConfKey_TwoFactorUseFullyQualifiedUserNames = "TwoFactorUseFullyQualifiedUserNames";
        public const string ConfKey_UPNSuffixes = "UPNSuffixes";
        public const string ConfKey_WebSessionTimeout = "WebSessionTimeout";

        // Values of the AuthenticationMethods setting.
        public const string AuthenticationTypeKey_Anonymous = "Anonymous";
        public const string AuthenticationTypeKey_Certificate = "Certificate";
        public const string AuthenticationTypeKey_CertificateSingleSignOn = "CertificateSingleSignOn";
        public const string AuthenticationTypeKey_Explicit = "Explicit";
        public const string AuthenticationTypeKey_SingleSignOn = "SingleSignOn";

        // Values of the CredentialFormat setting.
        public const string CredentialFormat_All = "All";
        public const string CredentialFormat_DomainUsername = "DomainUsername";
        public const string CredentialFormat_UPN = "UPN";

        // Keys inside a farm setting ("Farm1=server1,server2,Name=...,XMLPort=80").
        public const string Farm_BypassDuration = "BypassDuration";
        public const string Farm_Guid = "Guid";
        public const string Farm_LoadBalance = "LoadBalance";
        public const int Farm_MaxNo = 1000;
        public const string Farm_MaxServersPerRequest = "MaxServersPerRequest";
        public const string Farm_Name = "Name";
        public const string Farm_Product = "Product";
        public const string Farm_RADE_TTL = "RADE_TTL";
        public const string Farm_RestrictPoPs = "RestrictPoPs";
        public const string Farm_SslRelayPort = "SslRelayPort";
        public const string Farm_TTL = "TTL";
        public const string Farm_Transport = "Transport";
        public const string Farm_Type = "Type";
        public const string Farm_XmlPort = "XmlPort";
        public const string Farm_Zones = "Zones";

        public const string AllowUserPasswordChange_ExpiredOnly = "Expired-Only";
        public const string AllowUserPasswordChange_Never = "Never";
        public const string Feed_Guid = "FeedGuid";
        public const string Legacy_Workspace_Control = "LegacyWorkspaceControl";
    }
}
