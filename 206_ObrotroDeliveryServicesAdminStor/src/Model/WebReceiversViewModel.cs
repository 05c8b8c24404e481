/*
 * Lists the web receiver sites of one store, ordered by URL, and tracks the selected site.
 * InitializeViewModel must be called first, because it sets the store summary and the parent
 * dialog that later reloads and removals use. Add, edit and remove commands are created lazily and
 * each gets this view model. Removal runs through the parent's DispatchWork. It calls the business
 * layer resolved through IoC, then drops the site from the store's list and the displayed list,
 * and clears store and controller settings that pointed at it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Stores.Commands;
using Obrotro.DeliveryServices.Admin.Stores.Controllers;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell;

namespace Obrotro.DeliveryServices.Admin.Stores.Model
{
    // This class is the model wrapper for IIS Sites that have either XenApp 6.x or XenApp 6.5 web receiver installed.
    public class WebReceiversViewModel : ControlViewModelBase
    {
        /// <summary>
        /// The collection instance never changes. It is cleared and refilled in place, so bindings
        /// to Sites stay attached.
        /// </summary>
        private readonly ObservableCollection<WebReceiverViewModel> sites = new ObservableCollection<WebReceiverViewModel>();
        private WebReceiverViewModel selectedSite;

        public ObservableCollection<WebReceiverViewModel> Sites
        {
            get
            {
                return this.sites;
            }
        }

        public WebReceiverViewModel SelectedSite
        {
            get
            {
                return this.selectedSite;
            }
            set
            {
                // Notifies only when a different instance is assigned.
                if (!ReferenceEquals(this.selectedSite, value))
                {
                    this.selectedSite = value;
                    OnPropertyChanged("SelectedSite");
                }
            }
        }

        internal StoreSiteSummary StoreSummary { get; private set; }

        public AddWebReceiverCommand AddWebReceiverCommand
        {
            get
            {
                return this.addWebReceiverCommand ??
                    (this.addWebReceiverCommand = new AddWebReceiverCommand(this));
            }
        }

        public EditWebReceiverCommand EditWebReceiverCommand
        {
            get
            {
                return this.editWebReceiverCommand ??
                    (this.editWebReceiverCommand = new EditWebReceiverCommand(this));
            }
        }

        public RemoveWebReceiverCommand RemoveWebReceiverCommand
        {
            get
            {
                return this.removeWebReceiverCommand ??
                    (this.removeWebReceiverCommand = new RemoveWebReceiverCommand(this));
            }
        }

        private DialogViewModelBase ParentViewModel { get; set; }

        internal void InitializeViewModel(StoreSiteSummary storeSummary, DialogViewModelBase parentViewModel)
        {
            this.ParentViewModel = parentViewModel;
            this.StoreSummary = storeSummary;
            SetReceiverSiteSummaries(this.StoreSummary.WebReceiverSummaries, null);
        }

        /// <summary>
        /// Rebuilds the displayed list sorted by URL. Selection is reset to null and then set to
        /// the first site whose URL matches exactly; when there is no match, it goes to the first
        /// site. With no sites, the selection is left as it was.
        /// </summary>
        private void SetReceiverSiteSummaries(System.Collections.Generic.List<WebReceiverSiteSummary> receiverSiteSummaries,
            string siteUrlToSelect)
        {
            this.sites.Clear();
            foreach (var webReceiverSiteSummary in receiverSiteSummaries.OrderBy(webReceiverSiteSummary => webReceiverSiteSummary.Url))
            {
                this.sites.Add(new WebReceiverViewModel(webReceiverSiteSummary));
            }

            if (this.sites.Count > 0)
            {
                this.SelectedSite = null;

                if (!string.IsNullOrEmpty(siteUrlToSelect))
                {
                    foreach (var webReceiverSummary in this.sites.Where(site => site.Url.Equals(siteUrlToSelect)))
                    {
                        this.SelectedSite = webReceiverSummary;
                        break;
                    }
                }

                if (this.SelectedSite == null)
                {
                    this.SelectedSite = this.sites[0];
                }
            }
        }

        /// <summary>
        /// Reloads from the store summary's current list and selects the site with the given URL,
        /// or the first site if none matches.
        /// </summary>
        public void UpdateDisplayedSites(string url)
        {
            SetReceiverSiteSummaries(this.StoreSummary.WebReceiverSummaries, url);
        }

        public void RemoveSite()
        {
            this.ParentViewModel.DispatchWork(RemoveSiteImpl, true);
        }

        /// <summary>
        /// Uses SelectedSite as it is when the work runs, so a site must be selected. The
        /// business-layer removal comes first; if it throws, neither list is changed.
        /// </summary>
        private void RemoveSiteImpl()
        {
            IWebReceiversBL webReceiversBL = IoC.Resolve<IWebReceiversBL>();
            var siteToDelete = this.SelectedSite.SiteSummary;
            Logger.TraceInfo("WebReceiversFormView.RemoveWebSite: Removing {0}", siteToDelete.IISSiteDetails.FriendlyName);
            webReceiversBL.RemoveSite(siteToDelete.IISSiteDetails);
            
            this.StoreSummary.WebReceiverSummaries.Remove(siteToDelete);
            this.sites.Remove(this.SelectedSite);
            this.SelectedSite = null;

            // The native endpoint setting holds a virtual path and is compared case-insensitively.
            // It is cleared only when it names the removed site.
            if (this.StoreSummary.X1NativeEndpointSite != null &&
                this.StoreSummary.X1NativeEndpointSite.Equals(siteToDelete.IISSiteDetails.VirtualPath, StringComparison.OrdinalIgnoreCase))
            {
                this.StoreSummary.X1NativeEndpointSite = null;
            }

            // The default IIS site URL is cleared as well when it matches the removed site.
            if (StoresController.MatchesDefaultIisSiteUrl(siteToDelete.Url))
            {
                StoresController.DefaultIisSiteUrl = null;
            }
        }

        /// <summary>
        /// These hold the lazily created command instances returned by the three command
        /// properties.
        /// </summary>
        private AddWebReceiverCommand addWebReceiverCommand;
        private EditWebReceiverCommand editWebReceiverCommand;
        private RemoveWebReceiverCommand removeWebReceiverCommand;
    }
}
