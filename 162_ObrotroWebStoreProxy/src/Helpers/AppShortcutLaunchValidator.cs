using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Security.Cryptography.Algorithm;

namespace Obrotro.Web.StoreProxy.Helpers
{
    /// <summary>
    /// The outcome of an app shortcut launch check, sent to the client lowercased.
    /// </summary>
    public enum AppShortcutLaunchValidationResult
    {
        Success,
        Prompt,
        Failure
    }

    /// <summary>
    /// Decides whether an app shortcut launch may go ahead: a token signed with the store's app shortcut
    /// key for the app's title, or a referrer on a trusted site, passes; else the user is asked or it fails.
    /// </summary>
    public class AppShortcutLaunchValidator
    {
        private readonly Hmac hmac;
        private readonly List<Uri> trustedSites;
        private readonly bool promptForUntrustedSites;

        public AppShortcutLaunchValidator(Hmac hmac, List<Uri> trustedSites, bool promptForUntrustedSites)
        {
            this.hmac = hmac;
            this.trustedSites = trustedSites ?? new List<Uri>();
            this.promptForUntrustedSites = promptForUntrustedSites;
        }

        public AppShortcutLaunchValidationResult Validate(string appTitle, string securityToken, Uri referrer)
        {
            if (!string.IsNullOrEmpty(securityToken) && !string.IsNullOrEmpty(appTitle)
                && this.hmac.GetHash(appTitle) == securityToken)
            {
                return AppShortcutLaunchValidationResult.Success;
            }

            if (referrer != null && referrer.IsAbsoluteUri && this.trustedSites.Any(site => IsOnSite(referrer, site)))
            {
                return AppShortcutLaunchValidationResult.Success;
            }

            return this.promptForUntrustedSites ? AppShortcutLaunchValidationResult.Prompt : AppShortcutLaunchValidationResult.Failure;
        }

        private static bool IsOnSite(Uri referrer, Uri site)
        {
            return Uri.Compare(referrer, site, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0
                   && referrer.AbsolutePath.StartsWith(site.AbsolutePath, StringComparison.OrdinalIgnoreCase);
        }
    }
}
