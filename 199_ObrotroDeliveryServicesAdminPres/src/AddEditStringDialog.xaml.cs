/*
 * Code-behind for a dialog that adds or edits a single string, built on the generic OK/Cancel
 * dialog base.
 */
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;

namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.StringDialog
{
    /// <summary>
    /// Interaction logic for AddEditStringDialog.xaml
    /// </summary>
    public partial class AddEditStringDialog : MMCOkCancelDialog<AddEditStringDialogViewModel>
    {
        public AddEditStringDialog()
        {
            InitializeComponent();

            // Called after InitializeComponent, so the XAML-defined controls exist first.
            InitializeViewModel();
        }
    }
}
