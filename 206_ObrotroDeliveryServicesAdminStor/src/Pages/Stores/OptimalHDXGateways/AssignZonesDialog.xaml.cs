using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.OptimalHDXGateways
{
    /// <summary>
    /// This dialog is hosted within an MMC and is an "OK" "Cancel" dialog for assigning zones.
    /// </summary>
    public partial class AssignZonesDialog : MMCOkCancelDialog<AssignZonesDialogViewModel>
    {

        /// <summary>
        /// The view model must exist before the commands use dialogHost.ViewModel.
        /// ManageZoneMappingCommand calls InitializeViewModel on the view model afterwards.
        /// </summary>
        public AssignZonesDialog()
        {
            InitializeComponent();
            InitializeViewModel();
        }

    }
}
