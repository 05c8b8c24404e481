/*
 * Constructs the authentication methods dialog. It loads the XAML layout, then calls
 * InitializeViewModel, so the view model is set up only after the controls exist.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageAuthenticationMethods
{
    using System.Windows.Controls;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

    /// <summary>
    /// Interaction logic for AddRemoveAuthenticationMethodsDialog.xaml
    /// </summary>
    public partial class AddRemoveAuthenticationMethodsDialog : MMCOkCancelDialog<AddRemoveAuthenticationMethodsDialogViewModel>
    {
        public AddRemoveAuthenticationMethodsDialog()
        {
            InitializeComponent();

            InitializeViewModel();
        }
    }
}
