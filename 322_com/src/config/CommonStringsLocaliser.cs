using System.Globalization;
using PublicAPI.Properties;

namespace config.config
{
    /// <summary>
    /// The configuration parsers' error messages, from the ConfigResources strings.
    /// </summary>
    public static class CommonStringsLocaliser
    {
        public static string GetClientAddressMapErrorMessage()
        {
            return Format("ClientAddressMapError");
        }

        public static string GetClientProxyMapErrorMessage()
        {
            return Format("ClientProxyMapError");
        }

        public static string GetDuplicateFarmGroupNameMessage(object arg0, object arg1)
        {
            return Format("DuplicateFarmGroupName", arg0, arg1);
        }

        public static string GetDuplicateFarmNameMessage()
        {
            return Format("DuplicateFarmName");
        }

        public static string GetFilteringIllegalKeywords(object arg0)
        {
            return Format("FilteringIllegalKeywords", arg0);
        }

        public static string GetFilteringInvalidCharacters(object arg0)
        {
            return Format("FilteringInvalidCharacters", arg0);
        }

        public static string GetInvalidACPMessage(object arg0)
        {
            return Format("InvalidACP", arg0);
        }

        public static string GetInvalidAGAuthMethodMessage(object arg0)
        {
            return Format("InvalidAGAuthMethod", arg0);
        }

        public static string GetInvalidAGEWebServiceUrlMessage(object arg0)
        {
            return Format("InvalidAGEWebServiceURL", arg0);
        }

        public static string GetInvalidAddressConditionMessage(object arg0)
        {
            return Format("InvalidAddressCondition", arg0);
        }

        public static string GetInvalidAddressTranslationMapMessage(object arg0)
        {
            return Format("InvalidAddressTranslationMap", arg0);
        }

        public static string GetInvalidAddressTypeMessage(object arg0)
        {
            return Format("InvalidAddressType", arg0);
        }

        public static string GetInvalidAlternateAddressMessage(object arg0)
        {
            return Format("InvalidAlternateAddress", arg0);
        }

        public static string GetInvalidAppAccessMethodMessage(object arg0, object arg1)
        {
            return Format("InvalidAppAccessMethod", arg0, arg1);
        }

        public static string GetInvalidBackgroundHealthCheckPollingPeriodMessage()
        {
            return Format("InvalidBackgroundHealthCheckPollingPeriod");
        }

        public static string GetInvalidBypassDurationMessage()
        {
            return Format("InvalidBypassDuration");
        }

        public static string GetInvalidCertRevocationPolicyMessage(object arg0)
        {
            return Format("InvalidCertRevocationPolicy", arg0);
        }

        public static string GetInvalidClientTypeMessage(object arg0)
        {
            return Format("InvalidClientType", arg0);
        }

        public static string GetInvalidCredentialFormatMessage(object arg0)
        {
            return Format("InvalidCredentialFormat", arg0);
        }

        public static string GetInvalidDurationSeconds(object arg0)
        {
            return Format("InvalidDurationSeconds", arg0);
        }

        public static string GetInvalidEmbeddedSmartCardSSOPinTimeoutMessage()
        {
            return Format("InvalidEmbeddedSmartCardSSOPinTimeout");
        }

        public static string GetInvalidFarmNumberMessage()
        {
            return Format("InvalidFarmNumber");
        }

        public static string GetInvalidGroupNameMessage(object arg0)
        {
            return Format("InvalidGroupName", arg0);
        }

        public static string GetInvalidHighColorIconSizeMessage(object arg0)
        {
            return Format("InvalidHighColorIconSize", arg0);
        }

        public static string GetInvalidIcaFileSigningHashAlgorithmMessage(object arg0)
        {
            return Format("InvalidIcaFileSigningHashAlgorithm", arg0);
        }

        public static string GetInvalidInstallCaptionStateMessage(object arg0)
        {
            return Format("InvalidInstallCaption", arg0);
        }

        public static string GetInvalidKeyPassthroughOptionMessage(object arg0)
        {
            return Format("InvalidKeyPassthroughOption", arg0);
        }

        public static string GetInvalidLogIntervalFormatMessage()
        {
            return Format("InvalidLogIntervalFormat");
        }

        public static string GetInvalidLogLimitMessage()
        {
            return Format("InvalidLogLimit");
        }

        public static string GetInvalidMultiFarmAuthenticationMessage(object arg0)
        {
            return Format("InvalidMultiFarmAuthentication", arg0);
        }

        public static string GetInvalidMultiLaunchTimeoutMessage(object arg0)
        {
            return Format("InvalidMultiLaunchTimeout", arg0);
        }

        public static string GetInvalidNdsServerNameMessage(object arg0)
        {
            return Format("InvalidNDSServerName", arg0);
        }

        public static string GetInvalidOnOffMessage(object arg0)
        {
            return Format("InvalidOnOff", arg0);
        }

        public static string GetInvalidOnOffWithConfigKeyMessage(object arg0, object arg1)
        {
            return Format("InvalidOnOffWithConfigKey", arg0, arg1);
        }

        public static string GetInvalidPasswordExpiryWarningPeriodMessage(object arg0)
        {
            return Format("InvalidPasswordExpiryWarningPeriod", arg0);
        }

        public static string GetInvalidPasswordIntegrationMessage()
        {
            return Format("InvalidPasswordIntegration");
        }

        public static string GetInvalidPnacpMethodMessage(object arg0)
        {
            return Format("InvalidPNACPMethod", arg0);
        }

        public static string GetInvalidProxyTypeMessage(object arg0)
        {
            return Format("InvalidProxyType", arg0);
        }

        public static string GetInvalidRadeSessionUrlMessage()
        {
            return Format("InvalidRadeSessionURL");
        }

        public static string GetInvalidReconnectOptionMessage(object arg0)
        {
            return Format("InvalidReconnectOption", arg0);
        }

        public static string GetInvalidSGPortMessage()
        {
            return Format("InvalidSGPort");
        }

        public static string GetInvalidSelfServiceUrlMessage(object arg0)
        {
            return Format("InvalidSelfServiceURL", arg0);
        }

        public static string GetInvalidServerCommunicationAttemptsMessage()
        {
            return Format("InvalidServerCommunicationAttempts");
        }

        public static string GetInvalidServicePortMessage(object arg0)
        {
            return Format("InvalidServicePort", arg0);
        }

        public static string GetInvalidShowPasswordExpiryWarningMessage(object arg0)
        {
            return Format("InvalidShowPasswordExpiryWarning", arg0);
        }

        public static string GetInvalidSslConnModeMessage(object arg0)
        {
            return Format("InvalidSSLConnMode", arg0);
        }

        public static string GetInvalidStaurlMessage(object arg0)
        {
            return Format("InvalidSTAURL", arg0);
        }

        public static string GetInvalidSubnetMessage()
        {
            return Format("InvalidSubnet");
        }

        public static string GetInvalidTimeoutMessage()
        {
            return Format("InvalidTimeout");
        }

        public static string GetInvalidTransportMessage(object arg0)
        {
            return Format("InvalidTransport", arg0);
        }

        public static string GetInvalidTriStateMessage(object arg0)
        {
            return Format("InvalidTriState", arg0);
        }

        public static string GetInvalidWebSessionTimeoutMessage(object arg0)
        {
            return Format("InvalidWebSessionTimeout", arg0);
        }

        public static string GetMissingServiceAddressMessage()
        {
            return Format("MissingServiceAddress");
        }

        public static string GetNoACPMessage()
        {
            return Format("NoACP");
        }

        public static string GetNoAddressConditionMessage()
        {
            return Format("NoAddressCondition");
        }

        public static string GetNoAddressTranslationMapMessage()
        {
            return Format("NoAddressTranslationMap");
        }

        public static string GetNoAddressTypeMessage()
        {
            return Format("NoAddressType");
        }

        public static string GetNoAgeWebServiceUrlMessage()
        {
            return Format("NoAGEWebServiceURL");
        }

        public static string GetNoClientTypeMessage()
        {
            return Format("NoClientType");
        }

        public static string GetNoFarmNameMessage()
        {
            return Format("NoFarmName");
        }

        public static string GetNoFarmsConfiguredMessage()
        {
            return Format("NoFarmsConfigured");
        }

        public static string GetNoHighColorIconSizeMessage()
        {
            return Format("NoHighColorIconSize");
        }

        public static string GetNoIcaFileSigningCertificateThumbprintMessage()
        {
            return Format("NoIcaFileSigningCertificateThumbprint");
        }

        public static string GetNoKeyPassthroughOptionMessage()
        {
            return Format("NoKeyPassthroughOption");
        }

        public static string GetNoNdsTreeNameMessage()
        {
            return Format("NoNDSTreeName");
        }

        public static string GetNoOnOffMessage()
        {
            return Format("NoOnOff");
        }

        public static string GetNoOnOffWithConfigKeyMessage(object arg0)
        {
            return Format("NoOnOffWithConfigKey", arg0);
        }

        public static string GetNoPnacpMethodMessage()
        {
            return Format("NoPNACPMethod");
        }

        public static string GetNoProxyAddressMessage()
        {
            return Format("NoProxyAddress");
        }

        public static string GetNoProxyTypeMessage()
        {
            return Format("NoProxyType");
        }

        public static string GetNoReconnectOptionMessage()
        {
            return Format("NoReconnectOption");
        }

        public static string GetNoSGServerAndPortMessage()
        {
            return Format("NoSGServerAndPort");
        }

        public static string GetNoSelfServiceUrlMessage()
        {
            return Format("NoSelfServiceURL");
        }

        public static string GetNoServerAddressMapMessage()
        {
            return Format("NoServerAddressMap");
        }

        public static string GetNoSslConnModeMessage()
        {
            return Format("NoSSLConnMode");
        }

        public static string GetNoStaurlMessage()
        {
            return Format("NoSTAURL");
        }

        public static string GetNoTransportMessage()
        {
            return Format("NoTransport");
        }

        public static string GetNoTriStateMessage()
        {
            return Format("NoTriState");
        }

        public static string GetNoValuesMessage(object arg0)
        {
            return Format("NoValues", arg0);
        }

        public static string GetNoXmlServiceMessage()
        {
            return Format("NoXmlService");
        }

        public static string GetNullSettingsMessage()
        {
            return Format("NullSettings");
        }

        public static string GetTooManyFarmGroupsMessage(object arg0)
        {
            return Format("TooManyFarmGroups", arg0);
        }

        public static string GetTwoTicketsMisconfiguredMessage(object arg0, object arg1)
        {
            return Format("TwoTicketsMisconfigured", arg0, arg1);
        }

        public static string GetUnknownAuthPointMessage(object arg0)
        {
            return Format("UnknownAuthPoint", arg0);
        }

        public static string GetUnrecognizedAuthMethodMessage(object arg0)
        {
            return Format("UnrecognizedAuthMethod", arg0);
        }

        public static string GetUnrecognizedConnRouteMessage()
        {
            return Format("UnrecognizedConnRoute");
        }

        public static string GetUnrecognizedLoginTypeMessage()
        {
            return Format("UnrecognizedLoginType");
        }

        /// <summary>
        /// The resource text, with the arguments put in its placeholders when there are any.
        /// </summary>
        private static string Format(string key, params object[] args)
        {
            string text = ConfigResources.ResourceManager.GetString(key, ConfigResources.Culture);
            return args.Length == 0 ? text : string.Format(CultureInfo.CurrentCulture, text, args);
        }
    }
}
