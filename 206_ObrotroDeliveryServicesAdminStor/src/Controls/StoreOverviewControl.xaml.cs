/*
 * Resolves the store overview view model from IoC when the control is built, and clears its store
 * so nothing shows until an event arrives. Store selection and configuration change events both go
 * to StoreChanged, which assigns the new summary on the control's dispatcher thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

using Microsoft.Practices.Composite.Events;

namespace Obrotro.DeliveryServices.Admin.Stores.Controls
{
    /// <summary>
    /// Interaction logic for StoreOverviewControl.xaml
    /// </summary>
    public partial class StoreOverviewControl
    {
        public StoreOverviewControl()
        {
            InitializeComponent();

            UpdateDataContextOnStoreChanged();
        }

        protected StoreOverviewViewModel ViewModel
        {
            get { return (StoreOverviewViewModel)DataContext; }
            set { DataContext = value; }
        }

        private void UpdateDataContextOnStoreChanged()
        {
            ViewModel = IoC.Resolve<StoreOverviewViewModel>();
            if (ViewModel != null)
            {
                // Starts with no store shown; the first StoreSelectionChangedEvent or
                // StoreConfigurationChangedEvent fills it in.
                ViewModel.StoreSiteSummary = null;
            }

            var eventAggregator = IoC.Resolve<IEventAggregator>();
            if (eventAggregator != null)
            {
                eventAggregator.GetEvent<StoreSelectionChangedEvent>().
                    Subscribe(StoreChanged);
                eventAggregator.GetEvent<StoreConfigurationChangedEvent>().
                    Subscribe(StoreChanged);
            }
        }

        private void StoreChanged(StoreSiteSummary store)
        {
            Action action = () => { ViewModel.StoreSiteSummary = store; };
            // Invoke runs the assignment on the control's dispatcher thread and blocks the
            // publishing thread until it finishes.
            Dispatcher.Invoke(action);
        }
    }
}
