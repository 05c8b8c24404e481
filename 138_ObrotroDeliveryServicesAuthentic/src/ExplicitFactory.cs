/*
 * Builds IExplicit instances from settings: each CreateInstance call returns a new ExplicitBL, so
 * the per-instance expired-password state is not shared between instances, and the authenticator
 * is looked up in the service locator by Settings.AuthenticatorName.
 */
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;
using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
using Obrotro.DeliveryServices.Security.Authentication.Configuration;
using Obrotro.DeliveryServices.ServiceLocator;
using System;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core
{
    public class ExplicitFactory
    {
        public ExplicitFactory(ExplicitSettings explicitSettings, AuthenticationSettings authenticationSettings)
        {
            if (explicitSettings == null)
            {
                throw new ArgumentNullException("explicitSettings");
            }

            // Missing authentication settings fall back to the parser's defaults, while explicit
            // settings are mandatory.
            AuthenticationSettings = authenticationSettings ??
                AuthenticationSettingsConfigurationParser.DefaultAuthenticationSettings;

            Settings = explicitSettings;
        }

        public ExplicitSettings Settings { get; private set; }

        public AuthenticationSettings AuthenticationSettings { get; private set; }

        public IExplicit CreateInstance()
        {
            return new ExplicitBL(
                Settings,
                AuthenticationSettings,
                ServiceLocation.GetInstance<IExplicitAuthenticator>(Settings.AuthenticatorName));
        }
    }
}
