/*
 * Code-behind for the user-to-farm mapping dialog: builds the XAML content, then runs the base
 * class's setup for its UserFarmMappingsDialogViewModel.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;


namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.UserMappings
{
    public partial class UserFarmMappingsDialog : MMCOkCancelDialog<UserFarmMappingsDialogViewModel>
    {
        public UserFarmMappingsDialog()
        {
            InitializeComponent();
            InitializeViewModel();
        }
    }
}
