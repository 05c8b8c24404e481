namespace Obrotro.DeliveryServices.Security.Authentication.Configuration
{
    using System;
    using System.Configuration;
    using Obrotro.StoreFront.Model.Authentication;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// The authentication settings section:
    /// &lt;authenticationSettings loggingLevel="Failures" hideAccountErrors="false" collectFasEvidence="false" /&gt;
    /// </summary>
    public class AuthenticationSettingsSection : ConfigurationSection, IConfigManagementSection
    {
        private const string LoggingLevelPropertyName = "loggingLevel";
        private const string HideAccountErrorsPropertyName = "hideAccountErrors";
        private const string CollectFasEvidencePropertyName = "collectFasEvidence";

        [ConfigurationProperty(LoggingLevelPropertyName, IsRequired = false, DefaultValue = AuthenticationSettings.LogLevel.None)]
        public AuthenticationSettings.LogLevel LoggingLevel
        {
            get { return (AuthenticationSettings.LogLevel)this[LoggingLevelPropertyName]; }
            set { this[LoggingLevelPropertyName] = value; }
        }

        [ConfigurationProperty(HideAccountErrorsPropertyName, IsRequired = false, DefaultValue = false)]
        public bool HideAccountErrors
        {
            get { return (bool)this[HideAccountErrorsPropertyName]; }
            set { this[HideAccountErrorsPropertyName] = value; }
        }

        [ConfigurationProperty(CollectFasEvidencePropertyName, IsRequired = false, DefaultValue = false)]
        public bool CollectFasEvidence
        {
            get { return (bool)this[CollectFasEvidencePropertyName]; }
            set { this[CollectFasEvidencePropertyName] = value; }
        }

        public AuthenticationSettings AuthenticationSettings
        {
            get
            {
                return new AuthenticationSettings
                {
                    LoggingLevel = LoggingLevel,
                    HideAccountErrors = HideAccountErrors,
                    CollectFasEvidence = CollectFasEvidence
                };
            }
        }

        public string SectionName
        {
            get { return SectionInformation.Name; }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            var options = configurationObject as AuthenticationOptions;
            if (options == null)
            {
                throw new NullReferenceException("AuthenticationOptions");
            }

            LoggingLevel = (AuthenticationSettings.LogLevel)Enum.Parse(typeof(AuthenticationSettings.LogLevel), options.LoggingLevel, true);
            HideAccountErrors = options.HideAccountErrors;
            CollectFasEvidence = options.CollectFasEvidence;
        }

        public IConfigObject Get()
        {
            return new AuthenticationOptions
            {
                LoggingLevel = LoggingLevel.ToString(),
                HideAccountErrors = HideAccountErrors,
                CollectFasEvidence = CollectFasEvidence
            };
        }
    }
}
