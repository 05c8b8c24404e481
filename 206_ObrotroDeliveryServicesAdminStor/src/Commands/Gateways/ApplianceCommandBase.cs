/*
 * Shared base for the appliance add and edit commands. It finds the selected appliance's position
 * in the list and supplies ValidateApplianceUrl, which the dialogs call to accept a typed address
 * or reject it with a reason.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Commands.Gateways
{
    using Presentation.Commands;
    using CreateGateway.ViewModels;
    using System.Diagnostics.CodeAnalysis;
    using System.Collections.Generic;
    using Utils.Logging;
    using CoreUtilities;
    using Properties;
    using System.Linq;

    /// <summary>
    /// The appliance command base.
    /// </summary>
    public abstract class ApplianceCommandBase : CommandBase<ApplianceViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ApplianceCommandBase"/> class.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        protected ApplianceCommandBase(ApplianceViewModel viewModel)
            : base(viewModel)
        {
        }

        /// <summary>
        /// Gets the selected appliance index.
        /// </summary>
        /// <returns>A zero based index for the current selected appliance.</returns>
        protected int SelectedApplianceIndex()
        {
            // IndexOf returns the first matching entry, or -1 if the selected value is not in the
            // list; the edit command uses this position to replace the entry in place.
            return ViewModel.Appliances.IndexOf(ViewModel.SelectedAppliance);
        }

        /// <summary>
        /// The checks run in order: host-name format, then an unchanged-address shortcut, then
        /// duplicates. Example: with initial URL "node-a", entering "NODE-A" returns true at the
        /// shortcut. When adding "node-a" to a list holding "Node-A", the entry fails as a
        /// duplicate.
        /// </summary>
        protected static bool ValidateApplianceUrl(string urlToValidate, string initialUrl, IEnumerable<string> urlsList, out string invalidReason)
        {
            invalidReason = null;
            if (!HostnameUtilities.IsValidHostName(urlToValidate))
            {
                invalidReason = Resources.Error_ApplianceCommandBase_InvalidUrl;
                return false;
            }

            // An empty initial URL, as when adding, skips the shortcut, so every list entry is
            // compared.
            if (!string.IsNullOrEmpty(initialUrl))
            {
                Logger.TraceInfo("urltovalidate: " + urlToValidate + " -- intialiurl: " + initialUrl);
                if (string.Compare(urlToValidate, initialUrl, System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }

            // A null list leaves nothing to clash with, so a valid host name passes.
            if (urlsList == null)
            {
                return true;
            }

            bool duplicateUrl = false;
            urlsList.ToList().ForEach(
                elem =>
                {
                    Logger.TraceInfo("urlsList urltovalidate: " + urlToValidate + " -- elem: " + elem);
                    // Once a match is found, the flag stops further comparisons; the comparison
                    // ignores case.
                    if (!duplicateUrl && string.Compare(urlToValidate, elem, true) == 0)
                    {
                        duplicateUrl = true;
                    }
                });

            if (duplicateUrl)
            {
                invalidReason = Resources.Error_AplianceCommandBase_DuplicateUrl;
            }

            // On success invalidReason stays null; it is set only for an invalid host name or a
            // duplicate.
            return !duplicateUrl;
        }
    }
}
