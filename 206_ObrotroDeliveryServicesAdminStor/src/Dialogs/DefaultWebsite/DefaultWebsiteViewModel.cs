namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.DefaultWebsite
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Linq;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
    using Obrotro.DeliveryServices.Admin.Stores.Controllers;
    using Obrotro.DeliveryServices.Admin.Stores.Model;
    using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
    using Obrotro.DeliveryServices.Admin.Stores.Properties;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Comparers;
    using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
    using Microsoft.Practices.Composite;

    /// <summary>
    /// View model for the Default Website dialog.
    /// </summary>
    public class DefaultWebsiteViewModel : StoreDialogViewModelBase
    {
        private StoreSiteSummary selectedStore;
        private WebReceiverSiteSummary selectedWebSite;
        private bool isDefaultSiteChecked;
        private bool isDefaultSiteEnabled;

        /// <summary>
        /// Gets or sets the stores.
        /// </summary>
        /// <value>The stores.</value>
        public ObservableCollection<StoreSiteSummary> Stores { get; set; }

        /// <summary>
        /// Gets or sets the web sites.
        /// </summary>
        /// <value>The web sites.</value>
        public ObservableCollection<WebReceiverSiteSummary> WebSites { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this is the default site.
        /// </summary>
        /// <value>
        /// <c>true</c> if this is the default site; otherwise, <c>false</c>.
        /// </value>
        public bool IsDefaultSiteChecked
        {
            get
            {
                return this.isDefaultSiteChecked;
            }

            set
            {
                if (this.isDefaultSiteChecked != value)
                {
                    this.isDefaultSiteChecked = value;
                    InvokePropertyChanged("IsDefaultSiteChecked");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is default site enabled].
        /// </summary>
        /// <value>
        /// <c>true</c> if [is default site enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool IsDefaultSiteEnabled
        {
            get { return this.isDefaultSiteEnabled; }
            set
            {
                if (this.isDefaultSiteEnabled != value)
                {
                    this.isDefaultSiteEnabled = value;
                    InvokePropertyChanged("IsDefaultSiteEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets the store selection.
        /// </summary>
        /// <value>The store selection.</value>
        public StoreSiteSummary SelectedStore
        {
            get
            {
                return this.selectedStore;
            }

            set
            {
                if (this.selectedStore != value)
                {
                    this.selectedStore = value;
                    // The web-site list is rebuilt in natural order of virtual path, so "site2"
                    // comes before "site10". Setting a null store or one with no web sites would
                    // throw here, which Initialize avoids by listing only stores that have at
                    // least one.
                    var sorteStores =
                        this.selectedStore.WebReceiverSummaries.OrderBy(store => store.IISSiteDetails.VirtualPath, new NaturalStringComparer()).ToList();
                    this.WebSites.Clear();
                    this.WebSites.AddRange(sorteStores);

                    // The first site in sorted order becomes the default choice whenever the store
                    // changes. Initialize then overrides it with the site that matches the current
                    // default URL.
                    this.SelectedWebSite = this.WebSites[0];

                    InvokePropertyChanged("SelectedStore");
                    // This raises a change notice for a name that no property here carries. The
                    // WebSites collection announces its own changes because Clear and AddRange act
                    // on the same ObservableCollection instance.
                    InvokePropertyChanged("WebReceiverSites");
                    InvokePropertyChanged("SelectedWebSite");
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected web site.
        /// </summary>
        /// <value>The selected web site.</value>
        public WebReceiverSiteSummary SelectedWebSite
        {
            get
            {
                return this.selectedWebSite;
            }

            set
            {
                if (this.selectedWebSite != value)
                {
                    this.selectedWebSite = value;
                    InvokePropertyChanged("SelectedWebSite");
                }
            }
        }

        /// <summary>
        /// Gets the store base url.
        /// </summary>
        /// <value>The store base url.</value>
        public string StoreBaseUrl
        {
            get
            {
                if (this.SelectedStore != null)
                {
                    return UrlHelper.StripPath(this.selectedStore.Url);
                }
                else
                {
                    return String.Empty;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the default site has been set by a third party.
        /// </summary>
        /// <value>
        /// <c>true</c> if the default site has been set by a third party; otherwise, <c>false</c>.
        /// </value>
        public bool ThirdPartyDefaultSite { get; set; }

        /// <summary>
        /// Initializes the internal.
        /// </summary>
        public void Initialize()
        {
            // Stores without web sites are dropped, so every entry can supply WebSites[0]. Stores
            // are shown in natural order of their friendly names.
            var storesSortedByName =
                StoresController.AllStoreSummaries.Where(store => store.WebReceiverSummaries.Count > 0).OrderBy(store => store.IISSiteDetails.FriendlyName, new NaturalStringComparer()).
                    ToList();
            this.Stores = new ObservableCollection<StoreSiteSummary>(storesSortedByName);

            WebSites = new ObservableCollection<WebReceiverSiteSummary>();

            foreach (var storeSite in storesSortedByName)
            {
                // Indexing [0] is safe because the filter above keeps only stores with web sites.
                Trace.WriteLine(String.Format("[DefaultWebsiteViewModel::Initialize] {0} <-> {1}", storeSite.WebReceiverSummaries[0].Url, StoresController.DefaultIisSiteUrl));
                // The first store holding a site that matches the current default URL is
                // preselected with the box checked. The loop stops at the first match.
                var webSite = storeSite.WebReceiverSummaries.FirstOrDefault(site => StoresController.MatchesDefaultIisSiteUrl(site.Url));
                if (webSite != null)
                {
                    this.SelectedStore = storeSite;
                    this.SelectedWebSite = webSite;
                    this.IsDefaultSiteChecked = true;
                    this.IsDefaultSiteEnabled = true;
                    break;
                }
            }

            // When no listed site matches, a non-empty default URL means the default was set
            // outside these stores. In that case ConfirmSave asks before it is replaced.
            if (this.SelectedStore == null)
            {
                // check if the default website has been modified by some(one) else
                this.ThirdPartyDefaultSite = !String.IsNullOrEmpty(StoresController.DefaultIisSiteUrl);

                if (storesSortedByName.Count > 0)
                {
                    // This always holds after the filter in Initialize, so a non-empty list gets
                    // its first store selected and enabled but left unchecked.
                    if (storesSortedByName.Any(store => store.WebReceiverSummaries.Count > 0))
                    {
                        this.SelectedStore = this.Stores[0];
                        this.IsDefaultSiteEnabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// CONfirms the save of changes
        /// </summary>
        /// <returns>True if it is ok to proceed, false otherwise</returns>
        protected override bool ConfirmSave()
        {
            // check if we have to confirm the change first
            if (!this.ThirdPartyDefaultSite)
            {
                return true;
            }

            // at this point we need to confirm the default site change
            string title = Resources.SetDefaultIISSiteDialog_Confirmation_Title;
            string description = Resources.SetDefaultIISSiteDialog_Confirmation_Description;
            string message = Resources.SetDefaultIISSiteDialog_Confirmation_Message;

            var messageBox = IoC.Resolve<IMessageBoxProvider>();
            var result = messageBox.Show(message, description, title, CustomMessageBoxButton.OKCancel, CustomMessageBoxIcon.None);
            // Any result other than OK, including closing the box, cancels the save.
            return result == CustomMessageBoxResult.OK;
        }

        /// <summary>
        /// Saves any changes that have been made the to the store.
        /// </summary>
        protected override void SaveChangesInternal()
        {
            var storesBl = IoC.Resolve<IStoresBL>();
            // Unchecking saves an empty URL, which clears the default site.
            string defaultWebSiteUrl = String.Empty;
            if (this.IsDefaultSiteChecked)
            {
                defaultWebSiteUrl = this.SelectedWebSite.Url;
            }

            // Saving the same URL as the current default makes no service call. For example,
            // leaving the box unchecked when no default exists compares empty with empty.
            if (StoresController.DefaultIisSiteUrl == defaultWebSiteUrl)
            {
                // nothing to update
                return;
            }

            // always update the store
            storesBl.SetDefaultIisSiteUrl(SelectedStore.IISSiteDetails, defaultWebSiteUrl);

            // we are good, update the scope node
            StoresController.DefaultIisSiteUrl = defaultWebSiteUrl;
        }

        /// <summary>
        /// Validates this view model.
        /// </summary>
        protected override void ValidateInternal()
        {
            IsValid = true;
            InvalidReason = null;

            // An enabled, checked default with no chosen site is the only invalid state.
            if (this.IsDefaultSiteEnabled && this.IsDefaultSiteChecked && this.SelectedWebSite == null)
            {
                IsValid = false;
                InvalidReason = Resources.SetDefaultIISSiteDialog_ValidationError;
            }
        }
    }
}
