/*
 * Code-behind for the STA URL edit dialog. The constructor loads the XAML first and then calls the
 * base class's InitializeViewModel to attach the dialog's view model.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig
{
    /// <summary>
    /// Interaction logic for EditStaUrlDialog.xaml
    /// </summary>
    public partial class EditStaUrlDialog : MMCOkCancelDialog<EditStaUrlDialogViewModel>
    {
        public EditStaUrlDialog()
        {
            InitializeComponent();
            InitializeViewModel();
        }
    }
}
