/*
 * Wraps an explicit authenticator, looked up by a configured name, and converts its result into a
 * PnaAuthenticationResult. The name is read once, when the object is constructed. The
 * authenticator itself is resolved from the service locator on every Authenticate call.
 */
using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.ServiceLocator;
using com.obrotro.wing.config;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Authentication
{
    internal class Authenticator
    {
        private readonly string AuthenticatorName;

        public Authenticator(PnaExplicitConfiguration explicitConfiguration)
        {
            ExplicitConfiguration = explicitConfiguration;
            AuthenticatorName = ServiceLocation.GetInstance<GlobalConfiguration>().AsyncEnumerationAuthenticator;
        }

        public PnaAuthenticationResult Authenticate(Security.Authentication.UserInfo userInfo)
        {
            AuthenticationResult explicitAuthResult = ExplicitAuthenticator.Authenticate(userInfo, false);
            if (!explicitAuthResult.IsSuccess())
            {
                // When HideAccountErrors is set, every failure status is reported as plain Failed,
                // so the specific reason is not passed on. User info is null on any failure.
                return new PnaAuthenticationResult
                {
                    AuthenticationStatus = ExplicitConfiguration.HideAccountErrors ? AuthenticationStatus.Failed : explicitAuthResult.AuthenticationStatus,
                    UserInfo = null
                };
            }

            // On success the status is reported as Success, carrying the user info from the
            // explicit result.
            return new PnaAuthenticationResult
            {
                AuthenticationStatus = AuthenticationStatus.Success,
                UserInfo = explicitAuthResult.UserInfo
            };
        }

        private PnaExplicitConfiguration ExplicitConfiguration { get; set; }


        private IExplicitAuthenticator ExplicitAuthenticator
        {
            get
            {
                return ServiceLocation.GetInstance<IExplicitAuthenticator>(AuthenticatorName);
            }
        }
    }
}
