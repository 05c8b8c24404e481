/*
 * Code-behind for the OK/Cancel dialog whose behaviour lives in EnableRemoteAccessDialogViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.RemoteAccess
{
    public partial class EnableRemoteAccessDialog : MMCOkCancelDialog<EnableRemoteAccessDialogViewModel>
    {
        public EnableRemoteAccessDialog()
        {
            InitializeComponent();
            InitializeViewModel();
            // The view model passes this dispatcher on to its nested RemoteAccessViewModel.
            ViewModel.Dispatcher = Dispatcher;
        }
    }
}
