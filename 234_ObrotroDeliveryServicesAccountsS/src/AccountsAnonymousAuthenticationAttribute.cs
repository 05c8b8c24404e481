/*
 * Decides once, when the attribute is constructed, whether anonymous requests are allowed; the
 * base class later reads that cached answer through IsAnonymous. The decision walks the registered
 * accounts configuration. An account qualifies if any of its annotated services has a metadata
 * property named Anonymous, in any letter case, whose value parses as true. Missing configuration,
 * null collections and unparsable values give false.
 */
using System;
using System.Linq;
using Obrotro.DeliveryServices.Configuration;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.RoamingRecords.Configuration;
using Obrotro.DeliveryServices.Security.ObneZo.Anonymous;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Web.Route.Configuration;

namespace Obrotro.DeliveryServices.AccountsService
{
    /// <summary>
    /// An <see cref="IAuthorizationFilter"/> that allows anonymous requests, if allowed by configuration.
    /// </summary>
    public class AccountsAnonymousAuthenticationAttribute : BaseAnonymousAuthenticationAttribute
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;
        private const string AnonymousPropertyName = "Anonymous";
        /// <summary>
        /// Computed only in the constructor, so this instance does not see configuration changes
        /// made after it is created.
        /// </summary>
        private readonly bool isAnonymous;

        /// <summary>
        /// Initializes a new instance of the <see cref="AccountsAnonymousAuthenticationAttribute"/> class.
        /// </summary>
        public AccountsAnonymousAuthenticationAttribute()
        {
            this.isAnonymous = IsAnonymousAccountConfigured();
        }

        /// <summary>
        /// Use to implement class specific query.
        /// </summary>
        /// <returns>True if allowed, otherwise false.</returns>
        protected override bool IsAnonymous()
        {
            return this.isAnonymous;
        }

        private bool IsAnonymousAccountConfigured()
        {
            // A null configuration or null Accounts list is treated below as no anonymous access,
            // with a warning traced.
            var serviceConfiguration = ServiceLocation.GetInstanceOrDefault<AccountsServiceConfiguration>();

            if (serviceConfiguration == null || serviceConfiguration.Accounts == null)
            {
                Tracer.WriteWarning("Missing or empty accounts configuration.");
                return false;
            }

            var anonymousAccountsFound = serviceConfiguration.Accounts.Any(IsAnonymousAccount);
            Tracer.WriteVerbose("Anonymous Accounts found? : {0}.", anonymousAccountsFound);
            return anonymousAccountsFound;
        }

        private static bool IsAnonymousAccount(AccountConfiguration account)
        {
            return account.AnnotatedServiceDescriptions != null && account.AnnotatedServiceDescriptions.Any(IsAnonymousService);
        }

        private static bool IsAnonymousService(AnnotatedServiceDescription annotatedService)
        {
            return annotatedService.Metadata != null && annotatedService.Metadata.Properties != null && annotatedService.Metadata.Properties.Any(IsAnonymousProperty);
        }

        private static bool IsAnonymousProperty(SDProperty prop)
        {
            // Example: Name "ANONYMOUS" with Value "True" matches. Value "yes" or null fails
            // TryParse, so it falls back to false.
            return prop != null && AnonymousPropertyName.Equals(prop.Name, StringComparison.OrdinalIgnoreCase) && SafeParseBool(prop.Value, defaultValue: false);
        }
        
        private static bool SafeParseBool(string boolString, bool defaultValue)
        {
            bool val;
            return !Boolean.TryParse(boolString, out val) ? defaultValue : val;
        }
    }
}
