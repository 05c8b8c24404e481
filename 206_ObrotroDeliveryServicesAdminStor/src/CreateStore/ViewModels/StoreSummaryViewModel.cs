using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.Controllers;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.Model.ServiceRecord;
using Microsoft.Practices.Composite.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels
{
    /// <summary>
    /// ViewModel for the Summary Wizard Page
    /// </summary>
    public class StoreSummaryViewModel : SummaryViewModelBase
    {
        /// <summary>
        /// Both fields stay null when the constructor gets a null view model, and OnShow then fails
        /// on first use, so the page needs a real CreateStoreViewModel.
        /// </summary>
        private readonly CreatingStoreViewModel creatingStoreViewModel;
        private readonly RemoteAccessViewModel remoteAccessViewModel;

        /// <summary>
        /// Details of the site that was created. Null until <see cref="SummaryViewModelBase.OnShow"/> is invoked
        /// since this information it can't be gathered until the user is on the Summary page.
        /// </summary>
        public StoreSiteSummary SiteSummary { get; private set; }

        /// <summary>
        /// Creates a new instance of <see cref="StoreSummaryViewModel"/>.
        /// </summary>
        /// <param name="createStoreViewModel">An instance of <see cref="CreateStoreViewModel"/> that contains the creation type specific summary.</param>
        public StoreSummaryViewModel(CreateStoreViewModel createStoreViewModel)
        {
            if (createStoreViewModel != null)
            {
                // The "as" cast yields null when Creating is some other kind of view model, and
                // every later read of StoreSiteSummary goes through this field.
                creatingStoreViewModel = createStoreViewModel.Creating as CreatingStoreViewModel;
                remoteAccessViewModel = createStoreViewModel.RemoteAccess.RemoteAccessViewModel;
            }
        }

        /// <summary>
        /// Invoked when the wizard page is first displayed to the user
        /// </summary>
        public override void OnShow()
        {
            // SiteSummary is captured once, on the first showing; later showings keep that first
            // value even if the creating view model has moved on.
            if (SiteSummary == null)
            {
                SiteSummary = creatingStoreViewModel.StoreSiteSummary;
            }
            // This runs on every showing and adds a fresh group each time, so returning to the
            // page a second time lists the store twice.
            PopulateViewModelData();
        }

        private ICommand navigateToUrlCommand; 
        /// <summary>
        /// Command to navigate to URL
        /// </summary>
        public ICommand NavigateToUrlCommand 
        {
            get
            {
                return this.navigateToUrlCommand;
            }
            private set
            {
                if (this.navigateToUrlCommand != value)
                {
                    this.navigateToUrlCommand = value;
                    this.OnPropertyChanged("NavigateToUrlCommand");
                }
            }
        }

        private ICommand provisioningFileCommand;
        /// <summary>
        /// Gets, sets ExportProvisioningFileCommand
        /// </summary>
        public ICommand ExportProvisioningFileCommand
        {
            get
            {
                return this.provisioningFileCommand;
            }
            set
            {
                if (this.provisioningFileCommand != value)
                {
                    this.provisioningFileCommand = value;
                    this.OnPropertyChanged("ExportProvisioningFileCommand");
                }
            }
        }

        private string webReceiverUrl;
        /// <summary>
        /// Gets, sets WebReceiverUrl
        /// </summary>
        public string WebReceiverUrl
        {
            get
            {
                return webReceiverUrl;
            }
            set
            {
                if (webReceiverUrl != value)
                {
                    webReceiverUrl = value;
                    OnPropertyChanged("WebReceiverUrl");
                }
            }
        }

        /// <summary>
        /// Pulls the information from the creation view model specific <see cref="CreatingStoreViewModel.StoreSiteSummary"/> to populate the wizard page.
        /// </summary>
        private void PopulateViewModelData()
        {
            this.Title = Resources.WizardPageSummary_Title;

            var siteName = creatingStoreViewModel.StoreSiteSummary.IISSiteDetails.FriendlyName;
            var storeAuthenticationSummary = creatingStoreViewModel.StoreSiteSummary.AuthSummary;
            // With no authentication summary the list is empty and authMethods becomes an empty
            // string. Only protocols that are both displayed and enabled are named, for example
            // "Domain, Smart card".
            var storeAuthMethodNames = storeAuthenticationSummary == null
                                           ? new List<string>()
                                           : storeAuthenticationSummary.Protocols
                                                                       .Where(protocol => protocol.Display && protocol.Enabled)
                                                                       .Select(protocol => protocol.DisplayName);
            var authMethods = string.Join(", ", storeAuthMethodNames.ToArray());

            var remoteAccessTypeSelected = remoteAccessViewModel.SelectedRemoteAccessType.RemoteAccessType;
            // FullVPN and StoresOnly get their own text; any other value, including types added later,
            // is shown as disabled.
            var remoteAccessMethod = (remoteAccessTypeSelected == RemoteAccessTypeDto.FullVPN)
                                         ? Resources.WizardPageSummary_RemoteFullVpn
                                         : (remoteAccessTypeSelected == RemoteAccessTypeDto.StoresOnly)
                                               ? Resources.WizardPageSummary_RemoteNoVpn
                                               : Resources.WizardPageSummary_RemoteDisabled;

            // Add all the review items to a SummaryGroup.
            SummaryGroupViewModel storeSummaryGroupView = new SummaryGroupViewModel();
            storeSummaryGroupView.ReviewItems.Add(new ReviewItem { Key = Resources.WizardPageSummary_StoreName, Value = siteName });
            // An anonymous store shows only its name, because remote access and sign-in methods
            // are not listed for it.
            if (!creatingStoreViewModel.StoreSiteSummary.IsAnonymous)
            {
                storeSummaryGroupView.ReviewItems.Add(new ReviewItem { Key = Resources.WizardPageSummary_RemoteAccess, Value = remoteAccessMethod });
                storeSummaryGroupView.ReviewItems.Add(new ReviewItem { Key = Resources.WizardPageSummary_AuthenticationMethods, Value = authMethods });
            }

            SummaryGroups.Add(storeSummaryGroupView);

            // Define the export provisioning command here instead of XAML because it requires
            // parameters from this page's scope.
            ExportProvisioningFileCommand = new DelegateCommand<object>(_ =>
                RemoteAccessController.OpenExportProvisioningFile(creatingStoreViewModel.StoreSiteSummary, null));

            // This assumes at least one web receiver summary; an empty list throws here. Only the
            // first entry is linked.
            var url = creatingStoreViewModel.StoreSiteSummary.WebReceiverSummaries[0].Url;
            WebReceiverUrl = String.Format("<HyperLink>{0}</HyperLink>", url);
            // The command captures the plain address, not the wrapped string.
            NavigateToUrlCommand = new DelegateCommand<object>(_ =>
                                                               BulletItemViewModel.NavigateToUrl(url));
        }
    }
}
