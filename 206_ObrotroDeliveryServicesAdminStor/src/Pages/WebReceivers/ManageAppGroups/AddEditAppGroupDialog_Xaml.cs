/*
 * Code-behind for the add/edit app group dialog: the constructor loads the XAML components before
 * InitializeViewModel attaches its AddEditAppGroupViewModel.
 */
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Utils;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ManageAppGroups
{
    public partial class AddEditAppGroupDialog : MMCOkCancelDialog<AddEditAppGroupViewModel>
    {
        public AddEditAppGroupDialog()
        {
            InitializeComponent();
            InitializeViewModel();
        }
    }
}
