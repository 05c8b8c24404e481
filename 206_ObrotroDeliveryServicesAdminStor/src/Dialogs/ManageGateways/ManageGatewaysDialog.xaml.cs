using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using System.Windows;

namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageGateways
{
    /// <summary>
	/// Manage Gateways dialog.
    /// </summary>
    public partial class ManageGatewaysDialog : MMCOkCancelDialog<ManageGatewaysDialogViewModel>
    {
        /// <summary>
        /// Create a new instance of the manage gateways dialog
        /// </summary>
        public ManageGatewaysDialog()
        {
            InitializeComponent();

            InitializeViewModel();

            // The view model is created in InitializeViewModel, so the Dispatcher can only be
            // handed to the gateways model after that call.
            ViewModel.GatewaysViewModel.Dispatcher = Dispatcher;
        }
    }
}
