/*
 * Connects authentication site summaries to the authentication business layer, which it resolves
 * from IoC on each call. GetPackages reads the deployed packages and traces each one. With no
 * summary it reads the full list; with a summary it reads the list refreshed for that summary's
 * IIS site. ConfigurePackages compares each view-model item's checked state with its current
 * enabled state, sends at most one enable call and one disable call, and then copies the checked
 * flags into the summary's protocol list. GetPackage finds a package by feature class id, ignoring
 * case.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Stores.Controls.Authentication;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Admin.Stores.Utilities
{
    public static class AuthenticationExtensions
    {
        public static List<AuthenticationPackage> GetPackages(this AuthenticationSiteSummary authenticationSiteSummary)
        {
            var deployedPackages = new List<AuthenticationPackage>();
            IAuthenticationBL authBL = IoC.Resolve<IAuthenticationBL>();

            // A null summary means no site is known yet, so the unfiltered package list is used.
            // If that list is null, the method returns the empty list created above.
            if (authenticationSiteSummary == null)
            {
                var authPackages = authBL.GetPackages();

                if (authPackages != null)
                {
                    // OfType keeps only AuthenticationPackage instances and skips nulls and
                    // entries of other types.
                    deployedPackages = authPackages.OfType<AuthenticationPackage>().ToList();
                }
            }
            else
            {
                var authPackages = authBL.GetUpdatedPackages(authenticationSiteSummary.IISSiteDetails);
                deployedPackages = authPackages.OfType<AuthenticationPackage>().ToList();
            }

            deployedPackages.ForEach(package => Logger.TraceInfo("DeployedPackage: [Name: {0}] [ProtocolChoice: {1}] [IsSelected: {2}]", package.ProtocolDisplayName, package.ProtocolChoice, package.IsSelected));

            return deployedPackages;
        }

        public static void ConfigurePackages(this AuthenticationSiteSummary authSummary, AuthenticationMethodsViewModel authMethodsViewModel)
        {
            if (authSummary == null)
            {
                Logger.TraceInfo("No Authentication Summary");
                return;
            }

            if (authMethodsViewModel == null || CollectionUtils.IsNullOrEmpty(authMethodsViewModel.Items))
            {
                Logger.TraceInfo("No Authentication Method Items to be configured");
                return;
            }

            IISSiteDetails authSite = authSummary.IISSiteDetails;
            IAuthenticationBL authBL = IoC.Resolve<IAuthenticationBL>();
            // Only items that are checked in the view but not yet enabled are sent for enabling. A
            // checked item that is already enabled causes no call.
            List<string> protocols = authMethodsViewModel.Items
                .Where((method) => method.IsChecked && !method.MethodIsEnabled)
                .Select(m => m.ProtocolChoice)
                .ToList();

            if (protocols.Count > 0)
            {
                Logger.TraceInfo("Enabling {0} for Auth Site '{1}'", string.Join(", ", protocols.ToArray()), authSite.VirtualPath);
                authBL.UpdateProtocolsEnabled(authSite, protocols, true);
            }

            // The same list variable is reused for the opposite case: items that are unchecked but
            // still enabled.
            protocols = authMethodsViewModel.Items
                .Where((method) => !method.IsChecked && method.MethodIsEnabled)
                .Select(m => m.ProtocolChoice)
                .ToList();

            if (protocols.Count > 0)
            {
                Logger.TraceInfo("Disabling {0} for Auth Site '{1}'", string.Join(", ", protocols.ToArray()), authSite.VirtualPath);
                authBL.UpdateProtocolsEnabled(authSite, protocols, false);
            }

            // This runs after both business-layer calls and keeps the in-memory summary in step
            // with the view. First throws InvalidOperationException if an item's protocol choice
            // has no matching protocol in the summary.
            foreach (var method in authMethodsViewModel.Items)
            {
                authSummary.Protocols.First(p => p.ProtocolChoice == method.ProtocolChoice).Enabled = method.IsChecked;
            }
        }

        public static AuthenticationPackage GetPackage(this string featureClassId, List<AuthenticationPackage> authPackages)
        {
            // A null or empty id, or a null or empty package list, returns null without searching.
            if (string.IsNullOrEmpty(featureClassId) || CollectionUtils.IsNullOrEmpty(authPackages))
            {
                return null;
            }

            // The match is ordinal and case-insensitive. The method returns null when no package
            // matches.
            return authPackages.FirstOrDefault(pkg => pkg.FeatureClassId.Equals(featureClassId, System.StringComparison.OrdinalIgnoreCase));
        }
    }
}
