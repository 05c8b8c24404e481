/*
 * Code-behind for the app group content dialog: the constructor loads the XAML components and then
 * sets up its AddEditAppGroupContentViewModel.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Utils;
using System.Windows;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ManageAppGroups
{
    public partial class AddEditAppGroupContentDialog : MMCOkCancelDialog<AddEditAppGroupContentViewModel>
    {
        public AddEditAppGroupContentDialog()
        {
            InitializeComponent();
            InitializeViewModel();
        }
    }
}
