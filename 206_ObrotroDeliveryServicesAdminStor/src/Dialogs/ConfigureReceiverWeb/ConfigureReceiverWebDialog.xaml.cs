namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.ConfigureReceiverWeb
{
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

    /// <summary>
    /// Interaction logic for ConfigureReceiverWebDialog.xaml
    /// </summary>
    public partial class ConfigureReceiverWebDialog : MMCOkCancelDialog<ConfigureReceiverWebDialogViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigureReceiverWebDialog"/> class.
        /// </summary>
        public ConfigureReceiverWebDialog()
        {
            InitializeComponent();

            // The view model must exist before its web receivers child can get this window's
            // Dispatcher, so the order of these lines matters.
            InitializeViewModel();
            this.ViewModel.WebReceiversViewModel.Dispatcher = this.Dispatcher;
        }
    }
}
