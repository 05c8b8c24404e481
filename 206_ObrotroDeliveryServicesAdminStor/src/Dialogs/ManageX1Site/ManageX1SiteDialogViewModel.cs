/*
 * Lets the user choose which site path serves a store's X1 native endpoints, or clear it. SetStore
 * must run first, because PopulateDialog and SaveChangesInternal both read StoreSummary.
 * PopulateDialog merges the store's receiver site paths with its configured endpoint site and
 * preselects that site, and X1SitesExist drives the OK button. On save the chosen path is written
 * through StoresBL, or the endpoints are removed when nothing is selected, and StoreSummary is
 * updated to match.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using System.Windows;
using System.Windows.Threading;
using System;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.Utils.Commands;
using Microsoft.Practices.Composite.Presentation.Commands;


namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageX1Site 
{
    public class ManageX1SiteDialogViewModel : StoreDialogViewModelBase 
    {
        public List<string> StoreX1Sites
        {
            get
            {
                return storeX1Sites;
            }

            set
            {
                storeX1Sites = value;
                InvokePropertyChanged("StoreX1Sites");
            }
        }

        public string SelectedX1Site
        {
            get
            {
                return selectedX1Site;
            }

            set
            {
                selectedX1Site = value;
                InvokePropertyChanged("SelectedX1Site");
            }
        }

        public bool X1SitesExist
        {
            get
            {
                return x1SitesExist;
            }
            set
            {
                x1SitesExist = value;
                // The OK button follows this flag, so it stays disabled when there is no site to
                // choose.
                OkButtonEnabled = x1SitesExist;
                InvokePropertyChanged("X1SitesExist");
            }
        }

        public bool X1Enabled
        {
            get
            {
                return x1Enabled;
            }
            set
            {
                x1Enabled = value;
                InvokePropertyChanged("X1Enabled");
            }
        }

        public ICommand ManageRfWebSitesCommand
        {
            get
            {
                // Created on first read and reused afterwards.
                return manageRfWebSitesCommand ??
                       (manageRfWebSitesCommand = new DelegateCommand<object>(_ => ManageRfWebSites()));
            }
        }

        /// <summary>
        /// Publishes a request for the ConfigureReceiverForWeb action on ReceiverForWeb, then
        /// reloads the list so that sites configured through that action can appear.
        /// </summary>
        private void ManageRfWebSites()
        {
            var eventAgg = IoC.Resolve<IEventAggregator>();

            eventAgg.GetEvent<RequestActionEvent>()
                .Publish(new RequestActionEventArgs("ReceiverForWeb", "ConfigureReceiverForWeb"));

            PopulateDialog();
        }

        public void PopulateDialog()
        {
            StoreX1Sites = StoresBL.GetReceiverX1SiteVirtualPaths(StoreSummary.IISSiteDetails);
            StoreSummary.X1NativeEndpointSite = (StoresBL.GetX1EndpointSiteForStore(StoreSummary.IISSiteDetails));
            // Reset before rebuilding, which also disables OK until at least one site is found
            // below.
            X1SitesExist = false;

            // Stays 0 when the endpoint is empty; it then goes unused because the selection
            // becomes null.
            var index = 0;
            // Example: sites ["/A", "/B"] with configured endpoint "/C" become ["/A", "/B", "/C"]
            // with index 2; an endpoint of "/B" takes the branch below instead and gives index 1.
            if (!StoreX1Sites.Contains(StoreSummary.X1NativeEndpointSite) && 
                !StoreSummary.X1NativeEndpointSite.Equals(string.Empty))
            {
                // Appended so the configured site stays selectable even when it is not among the
                // receiver site paths.
                StoreX1Sites.Add(StoreSummary.X1NativeEndpointSite);
                index = StoreX1Sites.FindIndex(x => x.Equals(StoreSummary.X1NativeEndpointSite));
            }
            else if (StoreX1Sites.Contains(StoreSummary.X1NativeEndpointSite) && 
                     !StoreSummary.X1NativeEndpointSite.Equals(string.Empty))
            {
                index =
                    StoreX1Sites.FindIndex(
                        x1Site => x1Site.Equals(StoreSummary.X1NativeEndpointSite));
            }

            if (StoreX1Sites.Count > 0)
            {
                X1SitesExist = true;
                // With no configured endpoint nothing is preselected, and saving with nothing
                // selected removes the endpoints.
                SelectedX1Site = string.IsNullOrEmpty(StoreSummary.X1NativeEndpointSite)
                        ? null
                        : StoreX1Sites[index];
            }
        }

        public override void SetStore(StoreSiteSummary store)
        {
            Logger.TraceInfo("ManageX1Site.SetStore: {0}", store.IISSiteDetails.FriendlyName);
            base.SetStore(store);

            // Records whether an endpoint site was configured when the store was assigned; saving
            // later does not update this flag.
            X1Enabled = !string.IsNullOrEmpty(StoreSummary.X1NativeEndpointSite);
            // Empty and null endpoints are both logged as null.
            Logger.TraceInfo("ManageX1Site.X1NativeEndPoint: {0} X1Enabled: {1}",
                string.IsNullOrEmpty(StoreSummary.X1NativeEndpointSite)?"null":StoreSummary.X1NativeEndpointSite, X1Enabled);
        }

        protected override void SaveChangesInternal()
        {
            // If a site was chosen from the dropdown, set it as the native connections web site
            if (!string.IsNullOrEmpty(SelectedX1Site))
            {
                StoresBL.SetReceiverX1NativeEndpoints(StoreSummary.IISSiteDetails.Id, 
                    StoreSummary.IISSiteDetails.VirtualPath, SelectedX1Site);
                // Keeps StoreSummary in line with what was written, since the base class publishes
                // that object from SaveChangesCompletedInternal.
                StoreSummary.X1NativeEndpointSite = SelectedX1Site;
            }
            else
            {
                // Otherwise remove any configured site
                StoresBL.RemoveReceiverX1NativeEndpoints(StoreSummary.IISSiteDetails);
                StoreSummary.X1NativeEndpointSite = null;
            }              
        }

        #region Private Properties

        /// <summary>
        /// Backing fields for the bound properties above; each setter calls InvokePropertyChanged
        /// with its property's name.
        /// </summary>
        private List<string> storeX1Sites;
        private string selectedX1Site;
        private bool x1Enabled;
        private bool x1SitesExist;
        private ICommand manageRfWebSitesCommand;
        #endregion
    }
}
