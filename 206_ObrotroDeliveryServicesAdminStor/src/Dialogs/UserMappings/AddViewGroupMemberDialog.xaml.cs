/*
 * Code-behind for the add-member dialog: builds the XAML content, then runs the base class's setup
 * for its AddViewGroupMemberDialogViewModel.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;


namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.UserMappings
{
    public partial class AddViewGroupMemberDialog : MMCOkCancelDialog<AddViewGroupMemberDialogViewModel>
    {
        public AddViewGroupMemberDialog()
        {
            InitializeComponent();
            InitializeViewModel();
        }
    }
}
