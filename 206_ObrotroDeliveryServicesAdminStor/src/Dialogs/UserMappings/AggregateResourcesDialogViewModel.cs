/*
 * Drives a dialog that moves controllers between an aggregated list and an unaggregated list and
 * holds the load-balance and identical-farm options. InitializeDialog builds the
 * ControllerChooserControlViewModel and subscribes to each ControllerItem present at that time.
 * When an item's IsAggregated value changes, the view model re-evaluates which of its two commands
 * can run. The commands move the checked items from one side to the other through the chooser. The
 * caller reads the result back with GetAggregatedControllerNames and the two option properties.
 * InitializeDialog must run before any member that uses ControllerChooserViewModel.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro.Console.CommonControls.Commands;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Stores.Controls.UserFarmMapping;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;


namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.UserMappings
{
    public class AggregateResourcesDialogViewModel : DialogViewModelBase
    {
        private ControllerChooserControlViewModel controllerChooserViewModel;
        private bool loadBalance;
        private bool farmsAreIdentical;

        public AggregateResourcesDialogViewModel()
            : base(IoC.Resolve<IMessageBoxProvider>())
        {
            // Both commands start disabled; InitializeDialog enables them once it knows which side
            // holds items.
            AggregateControllersCommand = new SimpleCommand(OnAggregateControllers) { CanExecute = false };
            UnaggregateControllersCommand = new SimpleCommand(OnUnaggregateControllers) { CanExecute = false };
        }

        public SimpleCommand AggregateControllersCommand { get; private set; }
        public SimpleCommand UnaggregateControllersCommand { get; private set; }

        public ControllerChooserControlViewModel ControllerChooserViewModel
        {
            get { return controllerChooserViewModel; }
            private set
            {
                controllerChooserViewModel = value;
                this.InvokePropertyChanged("ControllerChooserViewModel");
            }
        }

        public void InitializeDialog(IList<FarmViewModel> allControllers, List<string> aggregatedControllers, bool loadBalanceControllers, bool controllersAreIdentical)
        {

            // Replacing the chooser raises PropertyChanged, so the view binds to the new item
            // list.
            ControllerChooserViewModel = new ControllerChooserControlViewModel(allControllers, true, aggregatedControllers);

            // track changes to selected controllers
            foreach (var controllerItem in ControllerChooserViewModel.Items.OfType<ControllerItem>())
            {
                // Only IsAggregated changes matter here; checking or unchecking an item does not
                // change which commands are enabled.
                controllerItem.PropertyChanged += (sender, args) =>
                {
                    if (args.PropertyName == "IsAggregated")
                    {
                        OnControllerAggregationChanged();
                    }
                };
            }

            LoadBalance = loadBalanceControllers;
            FarmsAreIdentical = controllersAreIdentical;

            // Called once explicitly so the commands match the starting split, since no
            // IsAggregated change has fired yet.
            OnControllerAggregationChanged();
        }

        public bool FarmsAreIdentical
        {
            get { return farmsAreIdentical; }
            set
            {
                farmsAreIdentical = value;
                this.InvokePropertyChanged("FarmsAreIdentical");
            }
        }

        public bool LoadBalance
        {
            get { return loadBalance; }
            set
            {
                loadBalance = value;
                this.InvokePropertyChanged("LoadBalance");
            }
        }

        public List<string> GetAggregatedControllerNames()
        {
            return ControllerChooserViewModel.GetAggregatedControllerNames();
        }

        private void OnControllerAggregationChanged()
        {
            // Aggregate is enabled while any item is still unaggregated, and unaggregate while any
            // item is aggregated; with one item on each side, both are enabled.
            AggregateControllersCommand.CanExecute = ControllerChooserViewModel.Items.OfType<ControllerItem>().Any(ci => !ci.IsAggregated);
            UnaggregateControllersCommand.CanExecute = ControllerChooserViewModel.Items.OfType<ControllerItem>().Any(ci => ci.IsAggregated);
        }

        private void OnAggregateControllers()
        {
            // Checked items are collected from both lists; an empty selection leaves both lists
            // unchanged.
            var selected = GetSelectedItems();
            if (selected.Count > 0)
            {
                ControllerChooserViewModel.RemoveUnaggregatedControllers(selected);
                ControllerChooserViewModel.AddAggregatedControllers(selected);
                // The aggregated list now has entries, so its none placeholder is hidden, while
                // the unaggregated list may have been emptied and is asked to ensure its
                // placeholder.
                ControllerChooserViewModel.HideAggregatedNoneItem();
                ControllerChooserViewModel.EnsureUnaggregatedNoneItem();
            }
        }

        private void OnUnaggregateControllers()
        {
            var selected = GetSelectedItems();
            if (selected.Count > 0)
            {
                ControllerChooserViewModel.RemoveAggregatedControllers(selected);
                ControllerChooserViewModel.AddUnaggregatedControllers(selected);
                // Mirror of the aggregate step: the unaggregated list's placeholder is hidden and
                // the aggregated list, which may now be empty, is asked to ensure its own.
                ControllerChooserViewModel.HideUnaggregatedNoneItem();
                ControllerChooserViewModel.EnsureAggregatedNoneItem();
            }
        }

        private List<ControllerItem> GetSelectedItems()
        {
            // OfType skips NoneItem and TitleItem rows, so only real controllers are returned.
            return ControllerChooserViewModel.Items.OfType<ControllerItem>().Where(ci => ci.IsChecked).ToList();
        }

        #region DialogViewModel
        protected override void ValidateInternal()
        {
            // Any split is accepted, including one with nothing aggregated.
            IsValid = true;
        }

        protected override void SaveChangesInternal()
        {
        }
        #endregion
    }
}
