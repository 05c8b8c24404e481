/*
 * An OK/Cancel dialog for AssignFarmsDialogViewModel; its constructor builds the XAML content and
 * then calls the base InitializeViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.OptimalHDXGateways
{
    public partial class AssignFarmsDialog : MMCOkCancelDialog<AssignFarmsDialogViewModel>
    {
        public AssignFarmsDialog()
        {
            InitializeComponent();
            InitializeViewModel();
        }
    }
}
