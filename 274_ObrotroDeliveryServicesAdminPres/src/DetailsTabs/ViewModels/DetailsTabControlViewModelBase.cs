namespace Obrotro.DeliveryServices.Admin.Presentation.DetailsTabs.ViewModels
{
    using System.Collections.ObjectModel;

    using Obrotro.Console.CommonControls;

    /// <summary>
    /// The tab control of a node's details pane: it owns the tabs and tells a tab when it is shown
    /// (the first time also loads it) and when it is hidden.
    /// </summary>
    public abstract class DetailsTabControlViewModelBase<TNode> : ViewModelBase where TNode : class
    {
        private DetailsTabBaseViewModel<TNode> selectedTab;

        protected DetailsTabControlViewModelBase()
        {
            Tabs = new ObservableCollection<DetailsTabBaseViewModel<TNode>>();
        }

        public ObservableCollection<DetailsTabBaseViewModel<TNode>> Tabs { get; private set; }

        public DetailsTabBaseViewModel<TNode> SelectedTab
        {
            get { return selectedTab; }
            set
            {
                if (selectedTab == value)
                {
                    return;
                }

                if (selectedTab != null)
                {
                    selectedTab.OnHiddenInternal();
                }

                selectedTab = value;
                if (selectedTab != null)
                {
                    selectedTab.OnShownInternal();
                }

                OnPropertyChanged(() => SelectedTab);
            }
        }

        protected void AddTab(DetailsTabBaseViewModel<TNode> tab)
        {
            tab.SetParentTab(this);
            Tabs.Add(tab);
        }
    }
}
