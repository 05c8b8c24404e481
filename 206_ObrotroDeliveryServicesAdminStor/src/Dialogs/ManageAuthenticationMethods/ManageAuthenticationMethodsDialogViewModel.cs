using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces.Abstractions;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using CustomMessageBox = Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Stores.Controllers;
using Obrotro.DeliveryServices.Admin.Stores.Controls.Authentication;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Stores.Utilities;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.SnapIn;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageAuthenticationMethods
{
   public class ManageAuthenticationMethodsDialogViewModel : StoreDialogViewModelBase
   {
      private bool isSharedAuth;
      private string sharedAuthMessage;

      public ManageAuthenticationMethodsDialogViewModel()
      {
         AuthenticationBL = IoC.Resolve<IAuthenticationBL>();
         AuthenticationMethodsViewModel = new AuthenticationMethodsViewModel
                                          {
                                             Description = Resources.ManageAuthenticationMethodsDialog_Description,
                                             DisplaySettingsColumn = true
                                          };
         AdvanceSettingsViewModel = new AdvancedSettingsControlViewModel();
         AllGateways = StoresController.GetGateways(false);
         AssociatedGateways = new List<ExtendedGatewayDTO>();
         AssociatedWebReceivers = new List<WebReceiverSiteSummary>();
         IsSharedAuth = false;
         SharedAuthMessage = string.Empty;
      }

      public AuthenticationMethodsViewModel AuthenticationMethodsViewModel { get; private set; }

      public AdvancedSettingsControlViewModel AdvanceSettingsViewModel { get; private set; }

      private IAuthenticationBL AuthenticationBL { get; set; }

      internal List<StoreSiteSummary> StoresUsingAuthService { get; private set; }

      internal List<WebReceiverSiteSummary> AssociatedWebReceivers { get; private set; }

      private IList<WebReceiverSiteSummary> WebReceiversWithOnlyAuthServiceMethods { get; set; }

      internal List<ExtendedGatewayDTO> AllGateways { get; private set; }

      private List<ExtendedGatewayDTO> AssociatedGateways { get; set; }

      /// <summary>
      ///    Extensions backing the views gathered when the dialog launches
      /// </summary>
      private IList<AuthenticationExtensionBase> AuthenticationExtensions { get; set; }

      /// <summary>
      ///    Whether the selected store's authentication service is shared with another store
      /// </summary>
      public bool IsSharedAuth
      {
         get
         {
            return isSharedAuth;
         }

         set
         {
            // Raises the change notification only when the value actually differs, so bound views
            // are not refreshed needlessly.
            if (value != isSharedAuth)
            {
               isSharedAuth = value;
               InvokePropertyChanged("IsSharedAuth");
            }
         }
      }

      /// <summary>
      ///    Message if any to indicate whether the store has a shared authentication service
      /// </summary>
      public string SharedAuthMessage
      {
         get
         {
            return sharedAuthMessage;
         }

         set
         {
            sharedAuthMessage = value;
            InvokePropertyChanged("SharedAuthMessage");
         }
      }

      public void InitializeViewModel(StoreSiteSummary storeSummary,
                                      IList<AuthenticationExtensionBase> authenticationExtensions)
      {
         WindowTitle = string.Format(Resources.ManageAuthenticationMethodsDialog_Title, storeSummary.IISSiteDetails.FriendlyName);

         AuthenticationExtensions = authenticationExtensions;

         SetStore(storeSummary);
      }

      /// <summary>
      ///    Sets the store whether store summary has been refreshed or not
      /// </summary>
      /// <param name="store">the store containing all the data</param>
      public override void SetStore(StoreSiteSummary store)
      {
         // Runs through DispatchWork, so the view model is updated from both the constructor path
         // and the background refresh in RefreshStore.
         DispatchWork(() =>
                      {
                         base.SetStore(store);

                         // Populate advanced settings view
                         AdvanceSettingsViewModel.InitializeViewModel(this, StoreSummary);

                         // add authentication types
                         SetAuthenticationService(StoreSummary.AuthSummary);

                         return;
                      }, true);
      }

      /// <summary>
      ///    Refreshes the store complete store summary
      /// </summary>
      public void RefreshStore()
      {
         // The fetch runs in the background, and the new summary is then applied through SetStore.
         DoBackgroundWork(
            () =>
            {
               // This fetch can be very slow because it can fetch an authentication service when one wasn't already
               // configured for this store
               SetStore(StoresController.GetStoreSiteSummary(StoreSummary.IISSiteDetails, true));
            });
      }

      protected override void ValidateInternal()
      {
         InvalidReason = string.Empty;
         // The dialog is invalid unless at least one method is checked, since a store must keep
         // some way to sign in.
         IsValid = AuthenticationMethodsViewModel.CheckedItems.Any();
         if (!IsValid)
         {
            InvalidReason = Resources.ManageAuthenticationMethodsDialog_EnableAtLeastOneAuthMethod;
         }
      }

      private bool AnyExtensionActionsModified()
      {
         // Extensions are set only by InitializeViewModel. Until then, null counts as unmodified.
         if (AuthenticationExtensions != null)
         {
            return
               AuthenticationExtensions.Any(
                   extension => extension.Actions.Any(action => action.IsModified));
         }

         return false;
      }

      protected override bool ConfirmSave()
      {
         List<AuthenticationMethodItemViewModel> changedMethodViewModels = AuthenticationMethodsViewModel.ChangedItems;

         if (!IsDialogDirty())
         {
            return true;
         }

         var message = new StringBuilder();

         // Only methods being unchecked that carry a warning contribute, because enabling a method
         // never removes access.
         foreach (
            AuthenticationMethodItemViewModel item in
               changedMethodViewModels.Where(
                  item => !string.IsNullOrEmpty(item.WarningMessage) && !item.IsChecked))
         {
            message.AppendLine(item.WarningMessage);
            message.AppendLine();
         }

         string groupNameForSharedAuth = GetStoreGroupNameForSharedAuth();
         if (!string.IsNullOrEmpty(groupNameForSharedAuth))
         {
            message.AppendLine(string.Format(Resources.ManageAuthenticationMethodsDialog_MethodsChanged_DescriptionText,
                           Environment.NewLine));

            message.AppendLine();
         }

         // With nothing to warn about, the save goes ahead without a prompt.
         if (message.Length <= 0)
         {
            return true;
         }
         
         message.AppendLine(Resources.ManageAuthenticationMethodsDialog_AreYouSurePrompt_Text);

         // display the warning
         string dialogTitle = string.IsNullOrEmpty(groupNameForSharedAuth)
                                 ? Resources.ManageAuthenticationMethodsDialog_StoreDedicatedAuth_TitleText
                                 : string.Format(Resources.ManageAuthenticationMethodsDialog_StoreSharingAuth_TitleText,
                                                 groupNameForSharedAuth);
         CustomMessageBox.CustomMessageBoxResult result = MessageBoxProvider.Show(dialogTitle, message.ToString(),
                                                          string.Format(
                                                             Resources.ManageAuthenticationMethodsDialog_Title,
                                                             StoreSummary.IISSiteDetails.FriendlyName),
                                                          CustomMessageBox.CustomMessageBoxButton.YesNo, CustomMessageBox.CustomMessageBoxIcon.Warning);

         // important to set this as it may have a previous warning set which does not pertain 
         InvalidReason = string.Empty;

         return result == CustomMessageBox.CustomMessageBoxResult.OK;
      }

      private bool IsDialogDirty()
      {
         // make sure something was changed
         return (!AuthenticationMethodsViewModel.ChangedItems.IsNullOrEmpty() || AnyExtensionActionsModified());
      }

      private string GetStoreGroupNameForSharedAuth()
      {
         // One store means the service is dedicated, so the name lookup is skipped. Callers treat
         // null and empty the same way.
         if (StoresUsingAuthService.Count <= 1)
            return null;

         // The key is the group name of the entry whose site id and virtual path match this
         // store's auth service. It is null if nothing matches, and that is handled like a
         // dedicated service.
         return StoresController.GetAuthenticationByStoreNames(StoreSummary)
            .FirstOrDefault(
               x =>
                  (x.Value.IISSiteDetails.Id == StoreSummary.AuthServiceSiteId) &&
                  (x.Value.IISSiteDetails.VirtualPath.Equals(StoreSummary.AuthServiceVirtualPath,
                                                             StringComparison.OrdinalIgnoreCase))).Key;
      }

      protected override void SaveChangesInternal()
      {
         // make sure something actually got changed
         if (!IsDialogDirty())
         {
            return;
         }

         // update methods in view model first
         EnableAuthMethods();

         // save the auth changes and flag services so they pick up the changes (eg IIS)
         StoreSiteSummaryExtensions .UpdateServicesAboutAuthChange(StoreSummary);

         // update the extensions settings
         foreach (var extension in AuthenticationExtensions)
         {
            foreach (AuthenticationExtensionActionBase action in extension.Actions)
            {
               // Actions that have no auth summary are given the store's current one before
               // saving, so each action saves against a summary.
               if (action.AuthenticationSiteSummary == null)
               {
                  action.AuthenticationSiteSummary = StoreSummary.AuthSummary;
               }

               action.SaveChanges();
            }
         }
      }

      private void SetAuthenticationService(AuthenticationSiteSummary authSummary)
      {
         Trace.WriteLine(string.Format("[ManageAuthenticationMethodsDialogViewModel::AuthenticationServiceChanged] Changed to {0}",
                         authSummary == null ? "new dedicated" : authSummary.IISSiteDetails.VirtualPath));

         // find any stores using the authentication service
         // starts with the assumption that there are no stores sharing an auth service.
         StoresUsingAuthService = authSummary != null
                                     ? StoresController.GetStoresUsingAuthService(authSummary)
                                     : new List<StoreSiteSummary> { StoreSummary };

         // The lookup may not return the current store, so it is added to keep the "shared" test
         // in GetStoreGroupNameForSharedAuth correct. With one store the count is 1 and the
         // service is treated as dedicated.
         if (!StoresUsingAuthService.Contains(StoreSummary))
         {
            StoresUsingAuthService.Add(StoreSummary);
         }

         // find all of the WebReceivers associated with the (shared) store's auth services
         AssociatedWebReceivers.Clear();
         // Flattens the websites of every store sharing the service. The same website can appear
         // more than once, which is why the warning count later takes distinct paths.
         AssociatedWebReceivers = StoresUsingAuthService.SelectMany(store => store.WebReceiverSummaries).ToList();

         // Get those WRs that have auth configured to go via the store's auth service - if a selected auth method is unchecked (or removed) this affects these sites
         WebReceiversWithOnlyAuthServiceMethods =
            AssociatedWebReceivers.Where(
               rfw =>
               {
                  return
                     !rfw.AuthenticationMethodNamesList.Intersect(
                        WebReceiverSiteSummary.AuthenticationMethodNamesConfiguredIndependently)
                                   .Any();
               }).ToList();

         // Find all of the gateways associated with the stores using this auth service
         AssociatedGateways.Clear();
         List<ExtendedGatewayDTO> extendedGateways =
            AllGateways.Where(
               g => { return StoresUsingAuthService.Any(s => StoresController.IsGatewayUsedByStore(g, s)); })
                        .ToList();

         if (extendedGateways.Count > 0)
         {
            AssociatedGateways.AddRange(extendedGateways);
         }

         // get authentication packages configured for this dialog
         List<AuthenticationPackage> availablePackages = Obrotro.DeliveryServices.Admin.Stores.Utilities.AuthenticationExtensions.GetPackages(authSummary);

         // filter auth methods according to credentials of host
         // NOTE: this is different than the package selection because all domain authentication types might 
         // be disabled on the service, but now the user is using non-domain host    
         if (!AdminConsoleSnapIn.IsDomainJoinedHost)
         {
            availablePackages =
               availablePackages.Where(x => x.RequiresDomain == false).ToList();
         }

         // extra business logic based on installed and associated bits
         AuthenticationMethodsViewModel.SetAuthenticationMethodItems(authSummary, availablePackages,
                                                                     AuthenticationExtensions);
         
         // A handler is attached on every call, and SetStore can run again after RefreshStore, so
         // items kept across calls may end up with more than one handler.
         AuthenticationMethodsViewModel.Items.ForEach(am => am.PropertyChanged += (sender, e) =>
                                                           {
                                                              if (e.PropertyName == "IsChecked")
                                                              {
                                                                 OnItemCheckedChanged(sender as AuthenticationMethodItemViewModel);
                                                              }
                                                           });

         string groupNameForSharedAuth = GetStoreGroupNameForSharedAuth();
         IsSharedAuth = !string.IsNullOrEmpty(groupNameForSharedAuth);

         // Null rather than empty when the service is dedicated.
         SharedAuthMessage = IsSharedAuth
                                ? string.Format(Resources.ManageAuthenticationMethodsDialog_StoreSharingAuth_TitleText,
                                                groupNameForSharedAuth)
                                : null;

         SetMessages(AuthenticationMethodsViewModel.Items.ToList());
      }

      private void OnItemCheckedChanged(AuthenticationMethodItemViewModel authMethod)
      {
         // Only methods reached via the auth service affect the other items' warnings, so a change
         // to one of them recalculates the website and gateway messages for every such item, not
         // just the one toggled.
         if (WebReceiversWithOnlyAuthServiceMethods.Count > 0 && authMethod.IsConfiguredViaAuthServiceForWebReceiver)
         {
            foreach (AuthenticationMethodItemViewModel item in AuthenticationMethodsViewModel.Items)
            {
               if (item.IsConfiguredViaAuthServiceForWebReceiver)
               {
                  SetRfWInaccessibleInfoMessage(item);
                  SetStoreInaccessibleMessage(item);
               }
            }
         }
      }

      private void SetMessages(List<AuthenticationMethodItemViewModel> authMethods)
      {
         Trace.WriteLine("[ManageAuthenticationMethodsDialogViewModel::SetMessages] Setting messages");

         if (authMethods == null || authMethods.Count <= 0)
         {
            return;
         }

         // Warn if there are any WRs/RFWs that have auth methods configured to go via the services' auth services. If one were to be enabled (by disabling an auth 
         // method check box that is enabled), then this warning now applies to that enabled method.
         bool rfwWarning = WebReceiversWithOnlyAuthServiceMethods.Count > 0;

         foreach (AuthenticationMethodItemViewModel authMethod in authMethods)
         {
            authMethod.InfoMessage = null;
            authMethod.WarningMessage = null;

            if (authMethod.IsConfiguredIndependentlyForWebReceiver)
            {
               authMethod.InfoMessage = Resources.AuthenticationMethod_Warning_ConfigurePerWebsite;
            }
            else if (rfwWarning)
            {
               SetRfWInaccessibleInfoMessage(authMethod);
            }

            SetStoreInaccessibleMessage(authMethod);
         }
      }

      private void SetStoreInaccessibleMessage(AuthenticationMethodItemViewModel authMethod)
      {
         // Only this feature id gets the remote-access warning when any gateway is associated,
         // whatever its logon type. An existing warning, such as the website one, is kept and
         // placed after the new text.
         if (authMethod.FeatureId.Equals("eb6311c8-3627-4df4-9b22-df66ebbbb492", StringComparison.InvariantCultureIgnoreCase))
         {
            // Store user only accessible by gateways that use HTTP basic authentication(or smart card)
            if (AssociatedGateways.Count > 0)
            {
               authMethod.InfoMessage = null;
               if (string.IsNullOrEmpty(authMethod.WarningMessage))
               {
                  authMethod.WarningMessage = string.Format(Resources.AuthenticationMethod_Warning_MethodRequiredForRemoteAccess, authMethod.Name);
               }
               else
               {
                  authMethod.WarningMessage = string.Format("{0}\r\n\r\n{1}",
                     string.Format(Resources.AuthenticationMethod_Warning_MethodRequiredForRemoteAccess, authMethod.Name),
                     authMethod.WarningMessage);
               }
            }
         }

         var gatewayWithSmartCardLogon = AssociatedGateways.FirstOrDefault(
            gateway => gateway.Logon == LogonType.SmartCard) ;

         // This check runs independently of the one above, so a method matching both branches
         // would have its warning replaced here rather than prepended to.
         if (authMethod.FeatureId.Equals("9A837C79-DDE5-4288-BDD1-BAE951A06498", StringComparison.InvariantCultureIgnoreCase) &&
            gatewayWithSmartCardLogon != null)
         {
            // Store user only accessible by gateways that use HTTP basic authentication(or smart card)
            authMethod.InfoMessage = null;
            authMethod.WarningMessage = string.Format(Resources.AuthenticationMethod_Warning_MethodRequiredForRemoteAccess, authMethod.Name);
         }
      }

      private void SetRfWInaccessibleInfoMessage(AuthenticationMethodItemViewModel authMethod)
      {
         if (!authMethod.IsConfiguredViaAuthServiceForWebReceiver)
         {
            return;
         }

         // Counts checked methods that websites reach via the auth service. The warning depends on
         // this count: with exactly one left checked, unchecking it leaves every such website
         // without a method; with none checked, only websites already listing this method are
         // affected.
         var selected = AuthenticationMethodsViewModel.CheckedItems.Count(am => am.IsConfiguredViaAuthServiceForWebReceiver);

         List<WebReceiverSiteSummary> enabledSameAsSelectedListSite = WebReceiversWithOnlyAuthServiceMethods.Where(
                  rfw => { return (rfw.AuthenticationMethodNamesList.Contains(authMethod.ProtocolChoice, StringComparer.OrdinalIgnoreCase)); }).ToList();

         IEnumerable<WebReceiverSiteSummary> checkedWrList =
               (authMethod.IsChecked && selected == 1) ? WebReceiversWithOnlyAuthServiceMethods : Enumerable.Empty<WebReceiverSiteSummary>();

         IEnumerable<WebReceiverSiteSummary> disabledWrList =
               selected == 0 ? enabledSameAsSelectedListSite : Enumerable.Empty<WebReceiverSiteSummary>();

         // calculate distinct in case of duplicate web receivers per store
         var numWebReceivers = checkedWrList.Concat(disabledWrList).Select(rfw => rfw.IISSiteDetails.VirtualPath).Distinct(StringComparer.OrdinalIgnoreCase).Count();

         if (numWebReceivers > 0)
         {
            authMethod.InfoMessage = null;
            // Clears the info message so only the warning shows. A count of 1 uses the singular
            // text with just the method name; larger counts also pass the number of sites.
            authMethod.WarningMessage = numWebReceivers == 1
                                           ? string.Format(
                                              Resources.AuthenticationMethod_Warning_SiteWillNotHaveAuthMethods,
                                              authMethod.Name)
                                           : string.Format(
                                              Resources.AuthenticationMethod_Warning_SitesWillNotHaveAuthMethods,
                                              authMethod.Name, numWebReceivers);
         }
         else
         {
            authMethod.WarningMessage = null;
         }
      }

      private void EnableAuthMethods()
      {
         // get method packages to lookup matching methods in
         List<AuthenticationPackage> authPackages = AuthenticationMethodsViewModel.DeployedAuthenticationPackages;

         // first check against the service and see if they already match
         // if true then remove from the list, since the view model may 
         // exclude the auth method because its package isn't installed.
         // This safeguards as to no re-enable (and make enabled dirty) a method that didn't have to be updated in the first place.
         List<string> authMethodProtocols =  AuthenticationMethodsViewModel.Items.Where(m => authPackages.Any(p => p.FeatureClassId.Equals(m.FeatureId, StringComparison.OrdinalIgnoreCase)))
                                                                             .Where(m => m.IsChecked && !m.MethodIsEnabled)
                                                                             .Select(m => m.ProtocolChoice).ToList();

         Logger.TraceInfo("[ManageAuthenticationMethodsDialogViewModel::EnableAuthMethods] Enabling auth methods {0}", string.Join(", ", authMethodProtocols.ToArray()));

         // Enabling is done before disabling, so at no point are all of the chosen methods turned
         // off together.
         AuthenticationBL.UpdateProtocolsEnabled(StoreSummary.AuthSummary.IISSiteDetails, authMethodProtocols, true);

         // make sure the in-memory is in sync as well until settings are saved
         foreach (string protocol in authMethodProtocols)
         {
            // First throws if the summary lacks the protocol. The choice came from the view model
            // items, so it is expected to be present.
            StoreSummary.AuthSummary.Protocols.First(p => p.ProtocolChoice == protocol).Enabled = true;
         }

         // do the reverse for methods to remove
         // first check against the service and see if they already match
         // if true then remove from the list, since the view model may 
         // exclude the auth method because its package isn't installed
         authMethodProtocols = AuthenticationMethodsViewModel.Items.Where(m => authPackages.Any(p => p.FeatureClassId.Equals(m.FeatureId, StringComparison.OrdinalIgnoreCase)))
                                                                   .Where(m => !m.IsChecked && m.MethodIsEnabled)
                                                                   .Select(m => m.ProtocolChoice).ToList();
                                                                           
         Logger.TraceInfo("[ManageAuthenticationMethodsDialogViewModel::EnableAuthMethods] Disabling auth methods {0}", string.Join(", ", authMethodProtocols.ToArray()));

         AuthenticationBL.UpdateProtocolsEnabled(StoreSummary.AuthSummary.IISSiteDetails, authMethodProtocols, false);

         // make sure the in-memory is in sync as well until settings are saved
         foreach (string protocol in authMethodProtocols)
         {
            StoreSummary.AuthSummary.Protocols.First(p => p.ProtocolChoice == protocol).Enabled = false;
         }
      }
   }
}
