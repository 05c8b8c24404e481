/*
 * Reads token manager settings from a configuration section, using a fixed default section path
 * when none is given. A missing section yields empty settings rather than an error.
 */
using System;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Configuration.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Abstractions;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.Security.Tokens.Configuration.Factories
{
    public  class TokenManagerSettingsConfigurationParser
    {
        #region Data Members
        const string DefaultSectionPath = "obrotro.deliveryservices/tokenManager";
        readonly string sectionPath;
        #endregion

        public TokenManagerSettingsConfigurationParser(string sectionPath)
        {
            // A null or empty path falls back to the default, so passing "" behaves the same as
            // the parameterless constructor.
            this.sectionPath = String.IsNullOrEmpty(sectionPath) ? DefaultSectionPath : sectionPath;
        }

        public TokenManagerSettingsConfigurationParser() : this(DefaultSectionPath) {}

        public ITokenManagerSettings CreateTokenManagerSettings()
        {
            // Because of the as cast, a section of some other type is treated the same as a
            // missing one.
            TokenManagerSection section = ConfigurationUtil.GetSection(sectionPath) as TokenManagerSection;

            if (null == section)
            {
                // It's not a fatal error.
                var settings = new TokenManagerSettingsBase(null);

                // TokenManagerSettingsBase turns the null into an empty list, so the manager
                // factory builds a manager with no services.
                return settings;
            }

            return section.TokenManagerSettings;
        }
    }
}
