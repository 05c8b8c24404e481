/*
 * Keeps the list of store summaries and the selected store for a pluggable scope node. When a
 * Dispatcher is assigned, work is run on it through Dispatcher.Invoke; otherwise it runs on the
 * calling thread. SetStores rebuilds the list and restores a selection by friendly name. A
 * StoreConfigurationChangedEvent swaps in the updated store at the position of the store with the
 * same URL, then runs the same rebuild with that store selected. Each change of selection is
 * published as a StoreSelectionChangedEvent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.ContextMenu;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.Stores.Controllers;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Comparers;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Stores.Model
{
    // ReSharper disable once ClassCanBeSealed.Global
    public class StoresViewModel : PluggableScopeNodeViewModelBase
    {
        private StoreSiteSummary selectedStore;

        public StoresViewModel()
        {
            Stores = new ObservableCollection<StoreSiteSummary>();
            // The subscription is made once, when the view model is created, so updates published
            // from then on reach OnStoreUpdated.
            EventAggregator.GetEvent<StoreConfigurationChangedEvent>().Subscribe(OnStoreUpdated);
        }

        /// <summary>
        /// Invoke is synchronous, so callers block until the UI thread has finished the work.
        /// </summary>
        internal System.Windows.Threading.Dispatcher Dispatcher { get; set; }

        public ObservableCollection<StoreSiteSummary> Stores { get; private set; }
        
        /// <summary>
        /// Compares by reference, so a different but equal summary still counts as a change.
        /// Publishing happens only after the field and the property notification have been updated.
        /// </summary>
        public StoreSiteSummary SelectedStore
        {
            get
            {
                return this.selectedStore;
            }
            set
            {
                if (!ReferenceEquals(this.selectedStore, value))
                {
                    this.selectedStore = value;
                    RaisePropertyChanged("SelectedStore");
                    EventAggregator.GetEvent<StoreSelectionChangedEvent>().Publish(this.selectedStore);
                }
            }
        }

        internal void SetContextMenuItems(IEnumerable<MenuItem> menuItems)
        {
            if (Dispatcher != null)
            {
                Action d = () => SetContextMenuItemsInternal(menuItems);
                Dispatcher.Invoke(d);
            }
            else
            {
                SetContextMenuItemsInternal(menuItems);
            }
        }

        private void SetContextMenuItemsInternal(IEnumerable<MenuItem> menuItems)
        {
            this.ContextMenuItems.Clear();
            // Materialises the sequence once so that Any and the loop do not enumerate it twice.
            // The menu is cleared first, so empty input leaves it empty.
            IList<MenuItem> items = menuItems as IList<MenuItem> ?? menuItems.ToList();
            if (!items.Any())
            {
                return;
            }

            foreach (var menuItem in items)
            {
                this.ContextMenuItems.Add(menuItem);
            }
        }

        protected override bool IsForMe(ServiceEventArgs eventArgs)
        {
            return AdminConsoleServices.IsForStores(eventArgs);
        }

        internal void SetStores(List<StoreSiteSummary> storeSummaries, string storeNameForSelection)
        {
            if (Dispatcher != null)
            {
                Action d = () => SetStoresImpl(storeSummaries, storeNameForSelection);
                Dispatcher.Invoke(d);
            }
            else
            {
                this.SetStoresImpl(storeSummaries, storeNameForSelection);
            }
        }

        internal void SetExtensionsColumns(List<Admin.Presentation.Model.GridColumnViewModel> extensionColumns)
        {
        }

        /// <summary>
        /// An explicit name wins. With no name, it falls back to the current selection's friendly
        /// name, so refreshing keeps the user's choice when that store still exists.
        /// </summary>
        private void SetStoresImpl(List<StoreSiteSummary> storeSummaries, string storeNameForSelection)
        {
            string storeNameToSelect = string.Empty;

            if (string.IsNullOrEmpty(storeNameForSelection))
            {
                if (this.SelectedStore != null && !string.IsNullOrEmpty(this.SelectedStore.IISSiteDetails.FriendlyName))
                {
                    storeNameToSelect = this.SelectedStore.IISSiteDetails.FriendlyName;
                }
            }
            else
            {
                storeNameToSelect = storeNameForSelection;
            }
          
            Logger.TraceInfo("Store to Select: {0}", storeNameToSelect);

            this.Stores.Clear();
            // Orders by friendly name using NaturalStringComparer. Access level and published
            // state are recomputed for every store on every rebuild.
            foreach (var store in storeSummaries.OrderBy(s => s.IISSiteDetails.FriendlyName, new NaturalStringComparer()))
            {
                store.AccessLevel = RemoteAccessController.GetAccessLevel(store);
                store.IsPublished = RemoteAccessController.IsAccountPublished(store);
                this.Stores.Add(store);
            }

            if (this.Stores.Count == 0)
            {
                this.SelectedStore = null;
            }
            else
            {
                // Starts from the current selection. A non-empty name replaces it with the first
                // store whose friendly name matches exactly (case-sensitive). When that lookup
                // finds nothing, the first store in sorted order is chosen.
                var nextToSelect = this.SelectedStore;

                if (!string.IsNullOrEmpty(storeNameToSelect))
                {
                    nextToSelect = this.Stores.FirstOrDefault(store => store.IISSiteDetails.FriendlyName.Equals(storeNameToSelect));
                }

                if (nextToSelect == null)
                {
                    nextToSelect = this.Stores[0];
                }
               
                // The setter would also skip an unchanged reference. Checking here avoids calling
                // it at all when the stores are equal.
                if (!Equals(this.SelectedStore, nextToSelect))
                {
                    this.SelectedStore = nextToSelect;
                }
            }

            // A completed rebuild clears the loading flag and any earlier refresh error.
            this.IsLoading = false;
            this.RefreshErrorViewModel = null;
        }

        private void OnStoreUpdated(StoreSiteSummary store)
        {
            if (Dispatcher != null)
            {
                Action action = () => UpdateStoreImpl(store);
                Dispatcher.Invoke(action);
            }
            else
            {
                this.UpdateStoreImpl(store);
            }
        }

        private void UpdateStoreImpl(StoreSiteSummary updatedStore)
        {
            // Nothing happens when the list is empty or the event carries no store.
            if (!Stores.Any() || updatedStore == null)
            {
                return;
            }

            // The index is the number of stores before the first one whose URL equals the updated
            // store's URL. For example, if that URL matches the third store, the index is 2, and
            // the new summary replaces the old one at that position.
            int updateIndex = Stores.TakeWhile(store => !store.Url.Equals(updatedStore.Url)).Count();
            Stores.RemoveAt(updateIndex);
            Stores.Insert(updateIndex, updatedStore);

            // Rebuilds from a snapshot of the list, selecting the updated store by name and
            // recomputing order, access level and published state.
            SetStoresImpl(Stores.ToList(), updatedStore.IISSiteDetails.FriendlyName);
        }
    }
}
