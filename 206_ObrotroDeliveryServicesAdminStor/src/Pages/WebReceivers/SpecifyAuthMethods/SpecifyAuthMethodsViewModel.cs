/*
 * Drives a wizard page for choosing which of the store's authentication methods a web receiver
 * site offers. SetSiteSummaries builds one item per store protocol that has a supported,
 * displayable package. For each item it decides whether the method is usable and whether it starts
 * checked, using the site's configured choices or the controller's defaults. The CustomForms and
 * ExplicitForms pair is reduced to a single entry before the list goes to the shared
 * AuthenticationMethodsViewModel. Validation needs at least one checked item, and SaveChanges
 * writes the checked protocol choices through WebReceiversBL.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.SnapIn;
using Obrotro.DeliveryServices.Admin.Stores.Controls.Authentication;
using Obrotro.DeliveryServices.Admin.Stores.Controllers;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Stores.Utilities;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.SpecifyAuthMethods
{
    public class SpecifyAuthMethodsViewModel : WebReceiverPageViewModelBase
    {
        public SpecifyAuthMethodsViewModel()
        {
            this.AuthenticationMethodsViewModel = new AuthenticationMethodsViewModel()
            {
                Description = Resources.SpecifyAvailableAuthMethodsDialog_Description
            };
        }

        private StoreSiteSummary StoreSiteSummary { get; set; }

        public AuthenticationMethodsViewModel AuthenticationMethodsViewModel { get; private set; }

        /// <summary>
        /// Uses the same marshalling as the receiver experience page: it runs through the
        /// handed-over Dispatcher when one is set, and directly otherwise.
        /// </summary>
        public void SetSiteSummaries(StoreSiteSummary storeSiteSummary, WebReceiverSiteSummary webReceiverSummary)
        {
            if (this.Dispatcher != null)
            {
                this.Dispatcher.Invoke(() => this.SetSiteSummariesImpl(storeSiteSummary, webReceiverSummary));
            }
            else
            {
                this.SetSiteSummariesImpl(storeSiteSummary, webReceiverSummary);
            }
        }

        private void SetSiteSummariesImpl(StoreSiteSummary storeSiteSummary, WebReceiverSiteSummary webReceiverSummary)
        {
            // This line dereferences storeSiteSummary and its AuthSummary, so both must be
            // non-null. webReceiverSummary may be null.
            Logger.TraceInfo(
                "SpecifyAuthMethodsViewModel.SetSiteSummariesImpl: Auth={0}; RfWeb={1}",
                storeSiteSummary.AuthSummary.ServiceUrl,
                webReceiverSummary == null ? "null" : webReceiverSummary.ServiceUrl);

            this.StoreSiteSummary = storeSiteSummary;
            // StoreSiteSummary must be stored first, because the package lookups below and
            // AuthenticationProtocolIsDeployedAndEnabled read it.
            this.SetWebReceiver(webReceiverSummary);

            var authPackages = this.StoreSiteSummary.AuthSummary.GetPackages();
            // On a host that is not domain-joined, packages flagged RequiresDomain are dropped
            // before the supported packages are chosen.
            if (!AdminConsoleSnapIn.IsDomainJoinedHost)
            {
                authPackages = authPackages.Where(x => !x.RequiresDomain).ToList();
            }
            
            var supportedAuthPackages = WebReceiversController.GetSupportedAuthenticationPackages(authPackages);
            // Without a web receiver summary, the controller's default protocol choices decide
            // which methods start checked.
            var specifiedMethodsFromConfig = this.WebReceiverSiteSummary != null ? this.WebReceiverSiteSummary.AuthenticationMethodNamesList : WebReceiversController.GetDefaultProtocolChoices();

            // Items follow the order of the store's Protocols. A protocol is skipped when no
            // supported package shares its FeatureClassId (compared ignoring case) or when that
            // package's Display is false. A method is usable when the controller reports it as
            // configured independently for web receivers, or when the store has it deployed and
            // enabled. It starts checked only if it is also usable, so an unusable method is
            // always read-only and unchecked.
            var authMethods = (from protocol in this.StoreSiteSummary.AuthSummary.Protocols
                               let package = supportedAuthPackages.FirstOrDefault(p => p.FeatureClassId.Equals(protocol.FeatureClassId, System.StringComparison.OrdinalIgnoreCase))
                               where package != null && package.Display
                               let isSpecifiedForThisSite = specifiedMethodsFromConfig.Contains(package.ProtocolChoice)
                               let isEnabled = WebReceiversController.IsConfiguredIndependentlyForWebReceiver(package) || this.AuthenticationProtocolIsDeployedAndEnabled(package)
                               let isChecked = isEnabled && isSpecifiedForThisSite
                               select new AuthenticationMethodItemViewModel(isEnabled, package)
                                   {
                                       IsChecked = isChecked,
                                       NameWithAccessModifier = package.ProtocolDisplayNameWithAccessModifier,
                                       Name = package.ProtocolDisplayName,
                                       UsageInformation = package.UsageInformation,
                                       IsReadOnly = !isEnabled,
                                       InfoMessage = this.MessageForAuthenticationMethod(package.FeatureClassId, isEnabled)
                                   }).ToList();

            authMethods.ForEach(
                authMethodItem =>
                    {
                        // Each item's property changes are raised again under the same name on
                        // this view model, so its listeners see them.
                        authMethodItem.PropertyChanged += (sender, e) => this.OnPropertyChanged(e.PropertyName);
                    });

            // When both CustomForms and ExplicitForms items exist, only one is kept. If
            // CustomForms is usable, it takes its checked state from whether ExplicitForms is in
            // the site's list, and the ExplicitForms item is dropped. Otherwise the CustomForms
            // item is dropped and ExplicitForms stays as built. For example, a usable CustomForms
            // with "ExplicitForms" configured ends up checked.
            var customFormsProtocol = authMethods.FirstOrDefault(method => method.ProtocolChoice == "CustomForms");
            if (customFormsProtocol != null)
            {
                var explicitFormsProtocol = authMethods.FirstOrDefault(method => method.ProtocolChoice == "ExplicitForms");
                if (explicitFormsProtocol != null)
                {
                    var customFormsProtocolEnabled = customFormsProtocol.MethodIsEnabled;
                    var explicitFormsSpecifiedForThisWebReceiver = specifiedMethodsFromConfig.Contains(explicitFormsProtocol.ProtocolChoice);

                    // Custom forms should consider both the availability and if it is individually specified for a webreceiver
                    customFormsProtocol.IsChecked = customFormsProtocolEnabled && explicitFormsSpecifiedForThisWebReceiver;

                    // if custom forms is not available, remove custom forms and override it
                    authMethods.Remove(customFormsProtocolEnabled ? explicitFormsProtocol : customFormsProtocol);
                }
            }

            // Toggling any method surfaces as an AuthenticationMethodEnabledChanged property
            // change on this view model.
            this.AuthenticationMethodsViewModel.AuthenticationMethodEnabledChanged += this.InternalViewModelOnAuthenticationMethodChanged;

            authMethods.ForEach(
                authMethod =>
                    {
                        Logger.TraceInfo(
                            "SpecifyAuthMethodsViewModel Name: {0} ProtocolChoice: {1} IsChecked: {2}",
                            authMethod.NameWithAccessModifier,
                            authMethod.ProtocolChoice,
                            authMethod.IsChecked);
                    });

            this.AuthenticationMethodsViewModel.SetAuthenticationMethodItems(authMethods);
        }

        private void InternalViewModelOnAuthenticationMethodChanged(object sender, AuthenticationMethodEnabledChangedEventArgs args)
        {
            this.OnPropertyChanged("AuthenticationMethodEnabledChanged");
        }

        private bool AuthenticationProtocolIsDeployedAndEnabled(AuthenticationPackage package)
        {
            // A package that is not selected counts as not deployed, whatever the store's
            // protocols say.
            if (!package.IsSelected)
            {
                return false;
            }

            // Matches the store protocol by ProtocolChoice with an exact, case-sensitive
            // comparison, unlike the case-insensitive FeatureClassId match in the item query.
            AuthenticationProtocol authProtocol = this.StoreSiteSummary.AuthSummary.Protocols.FirstOrDefault(p => p.ProtocolChoice == package.ProtocolChoice);
            return authProtocol != null && authProtocol.Enabled;
        }

		private string MessageForAuthenticationMethod(string featureClassId, bool isEnabled)
		{
			// An unusable method always gets the not-available message, even the feature class
			// that has its own warning.
			if (!isEnabled)
			{
				return Resources.SpecifyAvailableAuthMethods_MethodNotAvailable;
			}
			else if (featureClassId == "79cb0b71-0f5f-4319-9a91-3eb60d5a1bf7")
			{
				return Resources.IntegratedWindowsAuthentication_WarningMessage;
			}
			else
			{
				return string.Empty;
			}
		}

        public override string DisplayName
        {
            get
            {
                return Resources.SpecifyAvailableAuthMethods_PageName;
            }
        }

        public override string TitleText
        {
            get
            {
                return Resources.SpecifyAvailableAuthMethodsDialog_Title;
            }
        }

        public override void UpdateIsValidFlags()
        {
            // Zero checked items makes the page invalid with the select-a-method reason. One or
            // more clears the reason.
            this.IsValid = this.AuthenticationMethodsViewModel.CheckedItems.Any();

            this.InvalidReason = this.IsValid
                                     ? string.Empty
                                     : Resources.SpecifyAvailableAuthMethodsForm_SelectAnAuthMethod;
        }

        public override void SaveChanges()
        {
            this.SaveChanges(this.WebReceiverSiteSummary);
        }

        public override void SaveChanges(SiteSummaryBase siteSummary)
        {
            // Only checked items are saved, as their ProtocolChoice values, in the order
            // CheckedItems yields them.
            var newProtocolsChoices = this.AuthenticationMethodsViewModel.CheckedItems.Select(m => m.ProtocolChoice).ToList();

            WebReceiversBL.SetAuthenticationMethods(siteSummary.IISSiteDetails, newProtocolsChoices);

            // Any SiteSummaryBase is written through WebReceiversBL, but only a
            // WebReceiverSiteSummary also has its in-memory list refreshed.
            WebReceiverSiteSummary webReceiverSiteSummary = siteSummary as WebReceiverSiteSummary;
            if (webReceiverSiteSummary != null)
            {
                // Clear followed by AddRange replaces the contents in place, so code already
                // holding this list sees the saved choices.
                webReceiverSiteSummary.AuthenticationMethodNamesList.Clear();
                webReceiverSiteSummary.AuthenticationMethodNamesList.AddRange(newProtocolsChoices);
            }
        }
    }
}
