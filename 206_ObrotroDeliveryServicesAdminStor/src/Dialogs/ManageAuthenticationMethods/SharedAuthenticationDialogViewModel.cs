/*
 * Lets a store switch between a dedicated authentication service and one shared with other stores.
 * InitializeViewModel records the parent dialog's view model and the shared-auth selector, then
 * SetStore decides whether the store currently shares its service by counting the stores in the
 * parent's list. ConfirmSave compares the selector with that starting state, and when the service
 * would change it marks the dialog dirty and asks for confirmation. SaveChangesInternal then
 * either creates a new dedicated service, or points the store at the chosen shared one and deletes
 * the old dedicated service. Finally it updates the store summary and notifies gateways and
 * services.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageAuthenticationMethods
{
    using System;
    using System.Diagnostics;
    using Obrotro.DeliveryServices.Admin.Authentication.Model;
    using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
    using Obrotro.DeliveryServices.Admin.Stores.Controllers;
    using Obrotro.DeliveryServices.Admin.Stores.Controls.Authentication;
    using Obrotro.DeliveryServices.Admin.Stores.Model;
    using Obrotro.DeliveryServices.Admin.Stores.Model.ServiceRecord;
    using Obrotro.DeliveryServices.Admin.Stores.Properties;
    using Obrotro.DeliveryServices.Admin.Stores.Utilities;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;

    public class SharedAuthenticationDialogViewModel : StoreDialogViewModelBase
    {
        public SharedAuthenticationDialogViewModel()
        {
            this.NotifyStoreChanges = false;
            this.IsDialogDirty = false;

            this.Description = Resources.SharedAuthenticationDialog_DescriptionText;

            this.AuthenticationBL = IoC.Resolve<IAuthenticationBL>();

            // Replaced by the instance passed to InitializeViewModel.
            this.SharedAuthenticationViewModel = new SharedAuthenticationViewModel(false);
        }
        public SharedAuthenticationViewModel SharedAuthenticationViewModel { get; private set; }

        public bool IsDialogDirty { get; private set; }
        private IAuthenticationBL AuthenticationBL { get; set; }
        
        /// <summary>
        /// True when, at load time, more than one store in the parent's list used this store's
        /// authentication service; ConfirmSave and SaveChangesInternal compare the new choice
        /// against it.
        /// </summary>
        private bool WasUsingSharedAuth { get; set; }

        private ManageAuthenticationMethodsDialogViewModel ManageAuthMethodsViewModel { get; set; }

        public void InitializeViewModel(StoreSiteSummary storeSummary, SharedAuthenticationViewModel sharedAuthenticationViewModel, ManageAuthenticationMethodsDialogViewModel manageAuthMethodsViewModel )
        {
            // Must be assigned before SetStore, because the work SetStore dispatches reads the
            // parent's store list.
            this.ManageAuthMethodsViewModel = manageAuthMethodsViewModel;
            // Replaces the selector created in the constructor, so the dialog works on the
            // caller's instance.
            this.SharedAuthenticationViewModel = sharedAuthenticationViewModel;

            this.SetStore(storeSummary);

            this.WindowTitle = string.Format(Resources.SharedAuthenticationDialog_TitleText, this.StoreSummary.IISSiteDetails.FriendlyName);
        }

        #region Overrides of StoreDialogViewModelBase

        /// <summary>
        /// Runs through DispatchWork: it calls the base to store the summary, makes sure this store
        /// is in the parent's list of stores using the service, then derives WasUsingSharedAuth.
        /// Example: if the list holds this store and one other, the count is 2 and the selector
        /// starts in shared mode; with only this store it is 1 and starts dedicated.
        /// </summary>
        public override void SetStore(StoreSiteSummary store)
        {
            this.DispatchWork(
                () =>
                    {
                        base.SetStore(store);
                        this.SetAuthenticationService(this.StoreSummary.AuthSummary);
                        this.WasUsingSharedAuth = this.ManageAuthMethodsViewModel.StoresUsingAuthService.Count > 1;
                        this.SharedAuthenticationViewModel.IsSharedAuth = this.WasUsingSharedAuth; 
                    },
                true);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Four cases. Dedicated to dedicated, and shared to the same shared service, need no
        /// prompt and return true. Shared to dedicated, and any move to a shared service from
        /// dedicated or from a different shared service, set IsDialogDirty and ask.
        /// </summary>
        protected override bool ConfirmSave()
        {
            bool confirmNeeded = false;
            string confirmationMessageTitle = string.Empty;

            // Reset here so that a save with no change leaves SaveChangesInternal with nothing to
            // do.
            this.IsDialogDirty = false;
            if (!this.SharedAuthenticationViewModel.IsSharedAuth)
            {
                if (this.WasUsingSharedAuth)
                {
                    confirmNeeded = true;
                    confirmationMessageTitle = Resources.SharedAuthenticationDialog_ConfirmationDialog_TitleText_Dedicated;
                }
            }
            else
            {
                var newAuth = this.SharedAuthenticationViewModel.SelectedAuthenticationSummary;
                if (!this.WasUsingSharedAuth || !this.StoreSummary.AuthSummary.Equals(newAuth))
                {
                    confirmNeeded = true;

                    // The key of the selected store group goes into the prompt title.
                    var selectedGroup = this.SharedAuthenticationViewModel.SelectedStoresGroup.Key;
                    confirmationMessageTitle = string.Format(
                            Resources.SharedAuthenticationDialog_ConfirmationDialog_TitleText_Shared,
                            selectedGroup);
                }
            }

            if (!confirmNeeded)
            {
                return true;
            }

            this.IsDialogDirty = true;
            var messageBoxResult = this.MessageBoxProvider.Show(
                confirmationMessageTitle,
                Resources.SharedAuthenticationDialog_ConfirmationDialog_DescriptionText_Confirm,
                this.WindowTitle,
                CustomMessageBoxButton.YesNo,
                CustomMessageBoxIcon.Warning);

            return messageBoxResult == CustomMessageBoxResult.OK;
        }

        protected override void SaveChangesInternal()
        {
            Logger.TraceInfo("SharedAuthenticationDialogViewModel: SaveChnagesInternal [Dirty: {0}]", 
                this.IsDialogDirty);

            // Relies on ConfirmSave having set IsDialogDirty. newAuth starts as the current
            // service and is replaced only in the cases that change it.
            if (!this.IsDialogDirty) return;


            var newAuth = this.StoreSummary.AuthSummary;
            bool removeActiveAuth = false;
            bool saveChanges = false;
            if (!this.SharedAuthenticationViewModel.IsSharedAuth)
            {
                if (this.WasUsingSharedAuth)
                {
                    // CreateDedicatedAuth rethrows after its own rollback, so a failure leaves
                    // this method before the store or the summary list is changed.
                    newAuth = this.CreateDedicatedAuth();
                    // Adds the new service to the summary list held on StoresController.
                    StoresController.AllAuthSummaries.Add(newAuth);

                    saveChanges = true;
                }
            }
            else
            {
                newAuth = this.SharedAuthenticationViewModel.SelectedAuthenticationSummary;
                if (!this.WasUsingSharedAuth)
                {
                    // Moving from a dedicated to a shared service leaves the old dedicated service
                    // unused, so it is marked for removal.
                    removeActiveAuth = true;
                    saveChanges = true;
                }
                else if (!this.StoreSummary.AuthSummary.Equals(newAuth))
                {
                    saveChanges = true;
                }
            }

            if (saveChanges)
            {
                Logger.TraceInfo("[SharedAuthenticationDialogViewModelSaveChangesInternal] Switch to shared Auth at {0}", newAuth.IISSiteDetails.VirtualPath);
                // The store is pointed at the new service before the old one is removed below.
                this.StoresBL.SetStoreAuthentication(this.StoreSummary.IISSiteDetails, newAuth.IISSiteDetails);
            }

            if (removeActiveAuth)
            {
                // Reads StoreSummary.AuthSummary while it still holds the old service, so this
                // block must run before that summary is overwritten further down.
                Logger.TraceInfo("[SharedAuthenticationDialogViewModelSaveChangesInternal] Remove unused Auth at {0}", this.StoreSummary.AuthSummary.IISSiteDetails.VirtualPath);
                this.AuthenticationBL.RemoveService(this.StoreSummary.AuthSummary.IISSiteDetails);
                StoresController.AllAuthSummaries.Remove(this.StoreSummary.AuthSummary);
            }

            if (saveChanges)
            {
                // The cached summary fields change only after the back-end calls above return, so
                // a failure leaves them describing the old service.
                this.StoreSummary.AuthServiceSiteId = newAuth.IISSiteDetails.Id;
                this.StoreSummary.AuthServiceVirtualPath = newAuth.IISSiteDetails.VirtualPath;
                this.StoreSummary.AuthSummary = newAuth;

                // Gateway associations are announced again with the parent's gateway list, since
                // the store's authentication service has changed.
                RemoteAccessViewModel.RaiseGatewaysAssociationChangedEvent(
                    this.StoreSummary,
                    this.StoreSummary.GatewayKeys,
                    this.ManageAuthMethodsViewModel.AllGateways);

                this.StoreSummary.UpdateServicesAboutAuthChange();
            }
        }

        /// <summary>
        /// Traces the path, then adds the current store to the parent's list if it is not already
        /// there, so the count in SetStore always includes this store.
        /// </summary>
        private void SetAuthenticationService(AuthenticationSiteSummary authSummary)
        {
            Trace.WriteLine(string.Format("[SharedAuthenticationDialogViewModel::SetAuthenticationService] to {0}", authSummary.IISSiteDetails.VirtualPath));

            if (!this.ManageAuthMethodsViewModel.StoresUsingAuthService.Contains(this.StoreSummary))
            {
                this.ManageAuthMethodsViewModel.StoresUsingAuthService.Add(this.StoreSummary);
            }
        }

        /// <summary>
        /// Builds the site info, asks the business layer to create the site and reads back its
        /// summary by site id and virtual path. Any failure is logged and the partly created
        /// service is removed. The original exception is then rethrown with its stack intact.
        /// </summary>
        private AuthenticationSiteSummary CreateDedicatedAuth()
        {
            var createAuthInfo = this.CreateAuthInfoModel();

            Logger.TraceInfo("[SharedAuthenticationDialogViewModelCreateDedicatedAuth] Creating auth service with the following details:{4}[SiteId: {0}]{4}[FriendlyName: {1}]{4}[VirtualPath: {2}]{4}[UseHttps: {3}]",
                createAuthInfo.IISSiteDetails.Id,
                createAuthInfo.IISSiteDetails.FriendlyName,
                createAuthInfo.IISSiteDetails.VirtualPath,
                createAuthInfo.UseHttps,
                Environment.NewLine);

            AuthenticationSiteSummary authSummary;
            try
            {
                this.AuthenticationBL.CreateSite(createAuthInfo);
                authSummary = this.AuthenticationBL.GetSummary(
                    createAuthInfo.IISSiteDetails.Id,
                    createAuthInfo.IISSiteDetails.VirtualPath);

                Logger.TraceInfo("[SharedAuthenticationDialogViewModelCreateDedicatedAuth] Auth service created with [FriendlyName: {0}] [ServiceID: {1}]",
                    authSummary.IISSiteDetails.FriendlyName,
                    authSummary.ServiceId);

            }
            catch (Exception exception)
            {
                Logger.LogFormattedException(exception, "An error occurred creating the new Authentication, attempting rollback: {0}", exception);

                // Rollback auth service creation
                this.RollbackNewAuthService(createAuthInfo);
                throw;
            }

            return authSummary;
        }

        /// <summary>
        /// Cleanup on a best-effort basis: an error while removing is only traced, so the caller's
        /// original exception is the one that propagates.
        /// </summary>
        private void RollbackNewAuthService(CreateAuthenticationSiteInfo createAuthInfo)
        {
            try
            {
                this.AuthenticationBL.RemoveService(createAuthInfo.IISSiteDetails);
            }
            catch (Exception exception)
            {
                Logger.TraceException(exception, "[SharedAuthenticationDialogViewModelRollbackNewAuthService] Unable to rollback Auth service creation: ");
            }
        }

        /// <summary>
        /// Derives the host URL, IIS site and virtual folder from the store's friendly name and two
        /// resource templates through AuthServiceLocationViewModel. The resulting IIS details are
        /// both the creation target and the key used for rollback.
        /// </summary>
        private CreateAuthenticationSiteInfo CreateAuthInfoModel()
        {
            var authLocation = new AuthServiceLocationViewModel();
            authLocation.Configure(this.StoreSummary.IISSiteDetails.FriendlyName, Resources.AuthServiceLocationViewModel_VirtualFolderTemplate_Suffix, Resources.AuthServiceLocationViewModel_VirtualFolder_Template);

            var createAuthInfo = new CreateAuthenticationSiteInfo(authLocation.HostBaseUrl, authLocation.SelectedIISSite)
            {
                IISSiteDetails = authLocation.GetIISDetails()
            };

            return createAuthInfo;
        }

        #endregion
    }
}
