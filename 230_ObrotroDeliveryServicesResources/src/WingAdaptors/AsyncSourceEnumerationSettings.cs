/*
 * Decides whether sources may be enumerated concurrently and which token verification to use with
 * them. The constructor counts all configured farms and the farms that require authentication.
 * IsSupported combines these counts with the configured limits. AsyncSourcesTokenVerification
 * builds its handler lazily on first access, and picks an authenticating verifier only when
 * pre-authentication is required.
 */
using System;
using System.Linq;
using Obrotro.DeliveryServices.Authentication.Explicit;
using PublicAPI.coreapi;

namespace Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors
{
    public class AsyncSourceEnumerationSettings : IAsyncSourceEnumerationSettings
    {
        private readonly int minimumFarmCountToEnableAsync;
        private readonly int configuredFarmsRequiringAuth;
        private readonly int allConfiguredFarms;
        private readonly Lazy<IAsyncSourceTokenVerification> asyncSourcesTokenVerification;

        private readonly bool asyncSupported;
        private readonly string EnumerationAuthenticator;

        public IAsyncSourceTokenVerification AsyncSourcesTokenVerification => asyncSourcesTokenVerification.Value;

        /// <summary>
        /// Worked cases: a maximum of 1 disables it, while 0 or any value above 1 allows it. A
        /// minimum farm count of 0 skips the authentication threshold. At least two farms must be
        /// configured in total, so a single farm never enables it.
        /// </summary>
        public bool IsSupported => (MaximumConcurrentEnumerations == 0 || MaximumConcurrentEnumerations > 1) && asyncSupported &&
                                   (configuredFarmsRequiringAuth >= minimumFarmCountToEnableAsync || minimumFarmCountToEnableAsync == 0) &&
                                   allConfiguredFarms > 1;

        /// <summary>
        /// True only when at least two farms require authentication and async support is switched
        /// on.
        /// </summary>
        private bool PreAuthenticationRequired => configuredFarmsRequiringAuth > 1 && asyncSupported;

        public int MaximumConcurrentEnumerations { get; private set; }

        public AsyncSourceEnumerationSettings(
            bool asyncEnumerationSupport,
            string asyncEnumerationAuthenticator,
            int asyncMaximumEnumerations,
            int asyncMinimumFarmCount,
            System.Collections.Generic.List<com.obrotro.wing.core.ISource> configuredFarms)
        {
            configuredFarmsRequiringAuth = configuredFarms.Count(farm => farm.RequiresAuthentication);
            allConfiguredFarms = configuredFarms.Count();
            // Deferred, so the handler is created only when it is first requested, after every
            // count has been set.
            asyncSourcesTokenVerification = new Lazy<IAsyncSourceTokenVerification>(GetTokenVerficationHandler);
            asyncSupported = asyncEnumerationSupport;
            EnumerationAuthenticator = asyncEnumerationAuthenticator;
            MaximumConcurrentEnumerations = asyncMaximumEnumerations;
            minimumFarmCountToEnableAsync = asyncMinimumFarmCount;
        }

        private IAsyncSourceTokenVerification GetTokenVerficationHandler()
        {
            if (!PreAuthenticationRequired)
            {
                return new AsyncSourceTokenVerificationBase();
            }

            return new AsyncSourceTokenVerification(EnumerationAuthenticator);
        }
    }
}
