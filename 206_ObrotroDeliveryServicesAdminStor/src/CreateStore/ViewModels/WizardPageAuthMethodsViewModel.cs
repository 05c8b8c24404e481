/*
 * Drives the authentication-methods wizard page by pairing an AuthenticationMethodsViewModel,
 * which lists the methods to enable, with a SharedAuthenticationViewModel, which can tie the store
 * to another store group's authentication. The constructor loads the method packages, dropping
 * those that require a domain on hosts that are not domain joined, and the list is reloaded
 * whenever the shared selection changes. A StoreCreationDetailsEvent subscription hides the page
 * for anonymous stores and switches the remote-access and smart-card methods to match the remote
 * access settings; Dispose removes it. Validation requires at least one checked method and asks
 * for confirmation when methods change under shared authentication.
 */
using System.ComponentModel;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.SnapIn;
using Obrotro.DeliveryServices.Admin.Stores.Controls.Authentication;
using Obrotro.DeliveryServices.Admin.Stores.CreateStore.Events;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Stores.Utilities;
using Obrotro.DeliveryServices.Admin.Utils;
using Microsoft.Practices.Composite.Events;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels
{
    public class WizardPageAuthMethodsViewModel : WizardPageViewModelBase
    {
        /// <summary>
        /// isFirstTimeUse is passed only to the SharedAuthenticationViewModel; this class does not
        /// keep it.
        /// </summary>
        public WizardPageAuthMethodsViewModel(bool isFirstTimeUse)
        {
            AuthenticationMethodsViewModel = new AuthenticationMethodsViewModel()
            {
                Description = Resources.WizardPageAuthMethods_Description_Text
            };
            SharedAuthenticationViewModel = new SharedAuthenticationViewModel(isFirstTimeUse)
            {
                IsHostedInWizard = true
            };
            SharedAuthenticationViewModel.InitializeViewModel(null);

            var authenticationPackages = AuthenticationExtensions.GetPackages(null);

            // Exclude authentication methods like ExplicitForm that requires domain configuration if host is not domain joined
            if (!AdminConsoleSnapIn.IsDomainJoinedHost)
            {
                authenticationPackages = authenticationPackages.Where((x) => !x.RequiresDomain).ToList();
            }

            AuthenticationMethodsViewModel.SetAuthenticationMethodItems(null, authenticationPackages, null);
            // The handler is attached only after the initial list has been loaded, so nothing
            // raised during construction can reach it and reload the list.
            SharedAuthenticationViewModel.PropertyChanged += SharedAuthenticationViewModelPropertyChanged;

            // subscribe to events to enable/disable remote access authentication methods.
            var eventAggregator = IoC.Resolve<IEventAggregator>();
            // The subscription stays in place until Dispose(true) removes it.
            eventAggregator.GetEvent<StoreCreationDetailsEvent>().Subscribe(OnStoreCreationDetails);
        }

        public AuthenticationMethodsViewModel AuthenticationMethodsViewModel { get; private set; }
        public SharedAuthenticationViewModel SharedAuthenticationViewModel { get; private set; }

        public override void OnShow()
        {
        }

        public override void UpdateIsValidFlags()
        {
            // With zero checked items the page is invalid, gets the "enable at least one" reason,
            // and returns before any confirmation prompt.
            IsValid = AuthenticationMethodsViewModel.CheckedItems.Any();
            if (!IsValid)
            {
                InvalidReason = Resources.ManageAuthenticationMethodsDialog_EnableAtLeastOneAuthMethod;
                return;
            }
            else
            {
                InvalidReason = string.Empty;
            }

            // The prompt appears only when shared authentication is on and at least one item has
            // changed. The message names the key of the selected store group.
            var someMethodsWereAdded = SharedAuthenticationViewModel.IsSharedAuth &&
                                       AuthenticationMethodsViewModel.ChangedItems.Any();
            if (someMethodsWereAdded)
            {
                var message = string.Format(Resources.WizardPageAuthMethods_MethodsChangedDialog_Prompt_FormatText,
                                            SharedAuthenticationViewModel.SelectedStoresGroup.Key);
                var result = MessageBoxProvider.Show(Resources.WizardPageAuthMethods_MethodsChangedDialog_Prompt_TitleText,
                                                     message,
                                                     Resources.WizardPageAuthMethods_MethodsChangedDialog_TitleText,
                                                     CustomMessageBoxButton.YesNo,
                                                     CustomMessageBoxIcon.Warning);
                // Any result other than OK turns shared authentication off. That change raises
                // PropertyChanged, which reloads the method list in
                // SharedAuthenticationViewModelPropertyChanged and, through the controller's
                // handler, publishes StoreCreationDetailsEvent.
                if (result != CustomMessageBoxResult.OK)
                {
                    IsBusy = true;
                    SharedAuthenticationViewModel.IsSharedAuth = false;
                    IsBusy = false;

                    // Set after the switch and the reload, so the page reports invalid once the
                    // user declines.
                    IsValid = false;
                }
            }
        }

        public override string DisplayName { get { return Resources.WizardPageAuthMethods_DisplayName; } }

        public override string TitleText { get { return Resources.WizardPageAuthMethods_Title_Text; } }

        #region IDisposable members
        /// <summary>
        /// The handler must match the one passed to Subscribe, and it is removed only on an
        /// explicit dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                var eventAggregator = IoC.Resolve<IEventAggregator>();
                eventAggregator.GetEvent<StoreCreationDetailsEvent>().Unsubscribe(OnStoreCreationDetails);
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Private members
        private void SharedAuthenticationViewModelPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Choosing a shared store group rebuilds the method list from that group's summary and
            // its packages.
            if (propertyChangedEventArgs.PropertyName == "SelectedAuthenticationSummary")
            {
                var authenticationPackages = AuthenticationExtensions.GetPackages(SharedAuthenticationViewModel.SelectedAuthenticationSummary);
                AuthenticationMethodsViewModel.SetAuthenticationMethodItems(
                    SharedAuthenticationViewModel.SelectedAuthenticationSummary,
                    authenticationPackages,
                    null);
            }
            // Only switching shared authentication off resets the list to the packages for a null
            // summary; switching it on does nothing here until a summary is selected.
            if (propertyChangedEventArgs.PropertyName == "IsSharedAuth" && !SharedAuthenticationViewModel.IsSharedAuth)
            {
                var authenticationPackages = AuthenticationExtensions.GetPackages(null);
                AuthenticationMethodsViewModel.SetAuthenticationMethodItems(null, authenticationPackages, null);
            }
        }

        private void OnStoreCreationDetails(StoreCreationDetailsEventArgs eventArgs)
        {
            // The page is hidden for anonymous stores and shown again as soon as an event arrives
            // with IsAnonymousStore false.
            IsVisible = !eventArgs.CreateStoreViewModel.ServiceLocation.IsAnonymousStore;
            var remoteAccessViewModel = eventArgs.CreateStoreViewModel.RemoteAccess.RemoteAccessViewModel;
            UpdateRemoteAccessAuthMethods(remoteAccessViewModel);
        }

        /// <summary>
        /// Example: with shared authentication on and remote access disabled but the remote-access
        /// method already checked, isRemoteAccessEnabled becomes true, the method stays on, and the
        /// smart-card check runs. With shared authentication off and remote access disabled, the
        /// remote-access method is set off and the smart-card method is left untouched.
        /// </summary>
        private void UpdateRemoteAccessAuthMethods(Model.ServiceRecord.RemoteAccessViewModel remoteAccessViewModel)
        {
            var isSharedAuth = SharedAuthenticationViewModel.IsSharedAuth;
            var isRemoteAccessEnabled = remoteAccessViewModel.IsRemoteAccessEnabled;
            // in shared authentication scenario, 
            //       if the remote access auth method is checked during an end-to-end workflow, then remote access should be enabled, overriding the current remote access setting
            //       otherwise, remote access authentication method is set depending on current remote access setting
            
            if (isSharedAuth)
            {
                var remoteAccessAuthMethodSelectedInE2E = AuthenticationMethodsViewModel.GetMethodForRemoteAccess();
                if (remoteAccessAuthMethodSelectedInE2E)
                {
                    isRemoteAccessEnabled = true;
                }
            }
            AuthenticationMethodsViewModel.SetMethodForRemoteAccess(isRemoteAccessEnabled);
            
            // SmartCard authentication method is available only if at least one gateway with smart card logon is selected
            if (isRemoteAccessEnabled)
            {
                // in shared authentication scenario, 
                //       if the smart card access auth method is checked during an end-to-end workflow, then remote access should be enabled, overriding the current remote access setting
                //       otherwise, smart card authentication method is set depending on current remote access setting
                bool isSmartCardAccessSelectedInE2E = false;
                if (isSharedAuth)
                {
                    isSmartCardAccessSelectedInE2E = AuthenticationMethodsViewModel.GetMethodForSmartCardAccess();
                }
                // True if any selected gateway uses smart card logon; an empty gateway list gives
                // false.
                var smartCardSite = remoteAccessViewModel.SelectedGatewaysList.Any(gateway => gateway.Logon == RoamingModel.DTO.LogonType.SmartCard);

                // Example: remote access on with no smart card gateways gives true only if shared
                // authentication already had the smart-card method checked; otherwise that method
                // is turned off.
                if (smartCardSite || isSmartCardAccessSelectedInE2E)
                {
                    AuthenticationMethodsViewModel.SetMethodForSmartCardAccess(true);
                }
                else // no smart card enabled remote access site exists, so disable smart card authentication method
                {
                    AuthenticationMethodsViewModel.SetMethodForSmartCardAccess(false);
                }
            }
        }

        #endregion
    }
}
