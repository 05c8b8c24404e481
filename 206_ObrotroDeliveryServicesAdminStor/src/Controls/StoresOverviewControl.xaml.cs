/*
 * Form view control for the stores list. Initialize resolves StoresViewModel from IoC, gives it
 * the hosting form view and this control's dispatcher, and then makes it the DataContext.
 */
using System.Windows;
using System.Windows.Controls;

using Microsoft.ManagementConsole;

using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;

namespace Obrotro.DeliveryServices.Admin.Stores.Controls
{
    using Microsoft.Practices.Composite.Presentation.Events;
    using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;

    /// <summary>
    /// Interaction logic for StoresOverviewControl.xaml
    /// </summary>
    public partial class StoresOverviewControl : IFormViewControl
    {
        public StoresOverviewControl()
        {
            InitializeComponent();
        }

        public void Initialize(FormView view)
        {
            var viewModel = IoC.Resolve<StoresViewModel>();
            viewModel.View = view;
            viewModel.Dispatcher = Dispatcher;
            // View and Dispatcher are set first, so the view model already has them when bindings
            // evaluate against the new DataContext.
            DataContext = viewModel;
        }
    }
}
