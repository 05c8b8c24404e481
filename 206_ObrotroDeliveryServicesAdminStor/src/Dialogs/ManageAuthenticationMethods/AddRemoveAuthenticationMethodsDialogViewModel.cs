/*
 * Lets an administrator tick or untick authentication packages for one store and write that
 * selection back through the authentication business layer. InitializeViewModel must run first: it
 * stores the package list, drops domain-only packages on a host that is not domain joined, and
 * builds one checkbox item per package. On save, ConfirmSave copies each changed checkbox state
 * onto its package, sets the dirty flag and collects a numbered warning for each package being
 * turned off. It asks for confirmation only when such warnings exist. SaveChangesInternal then
 * sends the whole package list, but only if something changed.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageAuthenticationMethods
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    using System.Windows.Input;

    using Obrotro.DeliveryServices.Admin.Authentication.Model;
    using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
    using Obrotro.DeliveryServices.Admin.SnapIn;
    using Obrotro.DeliveryServices.Admin.Stores.Controllers;
    using Obrotro.DeliveryServices.Admin.Stores.Controls.Authentication;
    using Obrotro.DeliveryServices.Admin.Stores.Model;
    using Obrotro.DeliveryServices.Admin.Stores.Properties;
    using Obrotro.DeliveryServices.Admin.Stores.Utilities;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;

    using Microsoft.Practices.Composite.Presentation.Commands;

    public class AddRemoveAuthenticationMethodsDialogViewModel : StoreDialogViewModelBase
    {
        #region Fields

        /// <summary>
        /// Created on first access to NavigateToUrlCommand and reused after that.
        /// </summary>
        private ICommand navigateToUrlCommand;

        /// <summary>
        /// Built anew by UpdateDeployedPackages on every ConfirmSave, and null until ConfirmSave
        /// first runs.
        /// </summary>
        private StringBuilder warningMessages;

        #endregion

        #region Constructors and Destructors

        static AddRemoveAuthenticationMethodsDialogViewModel()
        {
            // Resolved once for the type, so every instance of this view model shares the same
            // business-layer object.
            AuthenticationBL = IoC.Resolve<IAuthenticationBL>();
        }

        public AddRemoveAuthenticationMethodsDialogViewModel()
        {
            NotifyStoreChanges = false;
            // Stays false until UpdateDeployedPackages finds a checkbox whose state differs from
            // its package.
            IsDialogDirty = false;

            AuthSdkHelpUrl = Resources.AuthenticationSDK_HelpUrl;

            AuthPackages = new List<AuthenticationPackage>();
            AvailableAuthMethods = new ObservableCollection<AuthenticationMethodItemViewModel>();
        }

        #endregion

        #region Public Properties

        public ObservableCollection<AuthenticationMethodItemViewModel> AvailableAuthMethods { get; private set; }

        #endregion

        #region Properties

        private List<AuthenticationPackage> AuthPackages { get; set; }

        private static IAuthenticationBL AuthenticationBL { get; set; }

        private ManageAuthenticationMethodsDialogViewModel ManageAuthMethodsViewModel { get; set; }
        
        private string AuthSdkHelpUrl { get; set; }

        #endregion

        #region Public Methods and Operators

        public bool IsDialogDirty { get; private set; }

        public ICommand NavigateToUrlCommand
        {
            get
            {
                return navigateToUrlCommand ??
                       (navigateToUrlCommand = new DelegateCommand<object>(_ => this.NavigateToUrl(this.AuthSdkHelpUrl)));
            }
        }

        public void InitializeViewModel(StoreSiteSummary storeSummary, List<AuthenticationPackage> authPackages, ManageAuthenticationMethodsDialogViewModel manageAuthMethodsViewModel)
        {
            this.ManageAuthMethodsViewModel = manageAuthMethodsViewModel;
            this.SetStore(storeSummary);
            this.WindowTitle = string.Format(
                Resources.AddRemoveAuthenticationMethodsDialog_TitleText,
                this.StoreSummary.IISSiteDetails.FriendlyName);

            // A null list is treated as empty, so the dialog then shows no methods.
            this.AuthPackages = authPackages ?? new List<AuthenticationPackage>();

            // Packages that require a domain are hidden when the host is not domain joined.
            if (!AdminConsoleSnapIn.IsDomainJoinedHost)
            {
                this.AuthPackages = this.AuthPackages.Where(x => !x.RequiresDomain).ToList();
            }

            // The existing collection is cleared and refilled rather than replaced, because the
            // setter is private and bound views keep watching this same instance; calling
            // InitializeViewModel again therefore does not duplicate items.
            this.AvailableAuthMethods.Clear();
            var authMethodItems = this.GetAuthMethodItems();
            foreach (var item in authMethodItems)
            {
                this.AvailableAuthMethods.Add(item);
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Applies the checkbox states first, so the dirty flag and warnings are current. A prompt
        /// appears only when something changed and at least one package is being turned off; adding
        /// packages alone saves without asking.
        /// </summary>
        protected override bool ConfirmSave()
        {
            this.UpdateDeployedPackages();

            if (this.IsDialogDirty && this.warningMessages.Length > 0)
            {
                // A blank line and the footer text go after the numbered list.
                this.warningMessages.AppendLine(string.Format("{0}{1}", Environment.NewLine, Resources.AddRemoveAuthenticationMethodsDialog_Confirmation_FooterText));

                var messageBoxResult = this.MessageBoxProvider.Show(
                    Resources.AddRemoveAuthenticationMethodsDialog_Confirmation_HeaderText,
                    this.warningMessages.ToString(),
                    this.WindowTitle,
                    CustomMessageBoxButton.YesNo,
                    CustomMessageBoxIcon.Warning);

                return messageBoxResult == CustomMessageBoxResult.OK;
            }

            return true;
        }

        protected override void SaveChangesInternal()
        {
            Logger.TraceInfo("AddRemoveAuthenticationMethodsDialogViewModel: SaveChangesInternal [Dirty: {0}]", this.IsDialogDirty);

            // IsDialogDirty is set only by UpdateDeployedPackages inside ConfirmSave; without that
            // call it keeps the false from the constructor and nothing is written.
            if (!this.IsDialogDirty) return;

            // The full package list is sent, not just the changed ones; on a host that is not
            // domain joined, the domain-only packages filtered out in InitializeViewModel are not
            // part of it.
            AuthenticationBL.UpdateDeployedProtocols(this.StoreSummary.AuthSummary.IISSiteDetails, this.AuthPackages.Cast<Package>().ToList());
            // Reached only if the update call returns; an exception from it skips this
            // notification.
            this.StoreSummary.UpdateServicesAboutAuthChange();
        }

        /// <summary>
        /// Maps each remaining package to a checkbox item that starts from the package's IsSelected
        /// state. Only packages the advanced-settings helper recognises as SDK packages are
        /// editable. Enabled packages carry an in-use warning, which UpdateDeployedPackages later
        /// places in the removal confirmation.
        /// </summary>
        private List<AuthenticationMethodItemViewModel> GetAuthMethodItems()
        {
            return this.AuthPackages.Select(
                    package =>
                    new AuthenticationMethodItemViewModel(package.IsEnabled,package)
                        {
                            IsReadOnly = !AdvancedSettingsControlViewModel.IsAuthSdkPackage(package),
                            IsChecked = package.IsSelected,
                            NameWithAccessModifier = package.ProtocolDisplayNameWithAccessModifier,
                            Name = package.ProtocolDisplayName,
                            FeatureId = package.FeatureClassId,
                            UsageInformation = package.UsageInformation,
                            WarningMessage = package.IsEnabled? Resources.AdvanceSettingsControl_AuthMethodInUse : string.Empty,
                            InfoMessage = WebReceiversController.IsConfiguredIndependentlyForWebReceiver(package) ? Resources.AuthenticationMethod_Warning_ConfigurePerWebsite : string.Empty,
                            ConfigurationActions = null
                        }).ToList();
        }

        /// <summary>
        /// Compares each checkbox with its package, matched by feature id ignoring case, and copies
        /// only differing states onto the package; items with no matching package are skipped.
        /// Example: if two items go from checked to unchecked, the buffer holds "1. NameA.
        /// WarningA" and "2. NameB. WarningB" and IsDialogDirty becomes true, while a newly checked
        /// item only sets the flag.
        /// </summary>
        private void UpdateDeployedPackages()
        {
            // Reset on every call so the flag reflects only the current pass.
            this.IsDialogDirty = false;

            this.warningMessages = new StringBuilder();
            int index = 0;
            foreach (var authMethodItem in this.AvailableAuthMethods)
            {
                var package = this.AuthPackages.FirstOrDefault(x => x.FeatureClassId.Equals(authMethodItem.FeatureId, StringComparison.OrdinalIgnoreCase));
                if (package != null && package.IsSelected != authMethodItem.IsChecked)
                {
                    this.IsDialogDirty = true;
                    package.IsSelected = authMethodItem.IsChecked;

                    if (!package.IsSelected)
                    {
                        this.warningMessages.AppendLine(string.Format("{0}. {1}. {2}", ++index, authMethodItem.Name, authMethodItem.WarningMessage));
                    }
                }
            }
        }

        /// <summary>
        /// Hands the target to the process start API. Any failure is logged with the target and not
        /// rethrown, so the dialog stays open.
        /// </summary>
        private void NavigateToUrl(string urlTarget)
        {
            Logger.TraceInfo("NavigateToUrl: Target is : '{0}'", urlTarget);
            try
            {
                var startInfo = new ProcessStartInfo(urlTarget);
                Process.Start(startInfo);
            }
            catch (Exception exception)
            {
                Logger.LogException(exception, string.Format(Resources.AUthSDkHelpUrl_LaunchError, urlTarget));
            }
        }

        #endregion
    }
}
