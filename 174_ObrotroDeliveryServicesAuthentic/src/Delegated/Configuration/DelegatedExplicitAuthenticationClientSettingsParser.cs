/*
 * Looks up the delegated explicit authentication configuration section by path and returns the
 * settings it builds, or null when that section is absent or of another type.
 */
using System;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Delegated.Configuration
{
    public class DelegatedExplicitAuthenticationClientSettingsParser
    {
        private const string DefaultSectionPath = "obrotro.deliveryservices/delegatedExplicitAuthentication";

        private readonly string sectionPath;

        public DelegatedExplicitAuthenticationClientSettingsParser(string sectionPath)
        {
            // A null or empty path falls back to the default, so both constructors leave a usable
            // path.
            if (String.IsNullOrEmpty(sectionPath))
            {
                sectionPath = DefaultSectionPath;
            }

            this.sectionPath = sectionPath;
        }

        public DelegatedExplicitAuthenticationClientSettingsParser()
            : this(DefaultSectionPath)
        {
        }

        public DelegatedExplicitAuthenticationClientSettings CreateDelegatedAuthenticationClientSettings()
        {
            var section = ConfigurationUtil.GetSection(sectionPath)
                as DelegatedExplicitAuthenticationClientConfigSection;

            // The as cast gives null both when nothing exists at the path and when it holds
            // another section type.
            return section != null
                       ? section.DelegatedExplicitAuthenticationClientSettings
                       : null;
        }
    }
}
