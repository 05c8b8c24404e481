/*
 * Code-behind for the OK/Cancel authentication-methods dialog. After loading its markup and view
 * model, it gives both the view model and its nested authentication-methods view model this
 * window's dispatcher.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageAuthenticationMethods
{
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

    /// <summary>
    /// Interaction logic for ManageAuthenticationMethodsDialog.xaml
    /// </summary>
    public partial class ManageAuthenticationMethodsDialog : MMCOkCancelDialog<ManageAuthenticationMethodsDialogViewModel>
    {
        public ManageAuthenticationMethodsDialog()
        {
            this.InitializeComponent();

            this.InitializeViewModel();
            this.ViewModel.AuthenticationMethodsViewModel.Dispatcher = this.Dispatcher;
            this.ViewModel.Dispatcher = this.Dispatcher;
        }
    }
}
