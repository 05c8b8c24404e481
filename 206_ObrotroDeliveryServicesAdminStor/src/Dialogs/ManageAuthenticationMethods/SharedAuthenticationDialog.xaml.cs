/*
 * Code-behind for the shared-authentication OK/Cancel dialog; it loads the markup, then creates
 * its view model through the base dialog class.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageAuthenticationMethods
{
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

    /// <summary>
    /// Interaction logic for SharedAuthenticationDialog.xaml
    /// </summary>
    public partial class SharedAuthenticationDialog : MMCOkCancelDialog<SharedAuthenticationDialogViewModel>
    {
        public SharedAuthenticationDialog()
        {
            this.InitializeComponent();

            this.InitializeViewModel();
        }
    }
}
