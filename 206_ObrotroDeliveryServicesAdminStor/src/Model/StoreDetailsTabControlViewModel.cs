using Obrotro.DeliveryServices.Admin.Presentation.DetailsTabs.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Stores.Model
{
    /// <summary>
    /// The tabs of a store's details pane; the selected tab is kept by index so that a refreshed
    /// store stays on the same tab.
    /// </summary>
    public class StoreDetailsTabControlViewModel : DetailsTabControlViewModelBase<StoreOverviewViewModel>
    {
        public StoreDetailsTabControlViewModel(string storeName, StoreOverviewViewModel store)
        {
            StoreName = storeName;
            Store = store;
        }

        public string StoreName { get; private set; }

        public StoreOverviewViewModel Store { get; private set; }

        public int SelectedDetailsTabIndex
        {
            get { return SelectedTab == null ? 0 : Tabs.IndexOf(SelectedTab); }
            set { SelectedTab = value >= 0 && value < Tabs.Count ? Tabs[value] : null; }
        }
    }
}
