namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.ConfigureReceiverWeb
{
    using Obrotro.Console.CommonControls;
    using Obrotro.DeliveryServices.Admin.Stores.Model;
    using Obrotro.DeliveryServices.Admin.Stores.Properties;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;

    /// <summary>
    /// View model for the configure Receiver for Web dialog
    /// </summary>
    public class ConfigureReceiverWebDialogViewModel : StoreDialogViewModelBase
    {
        public ConfigureReceiverWebDialogViewModel()
        {
            // This is the only action in the dialog, shown as a Close button. OK is allowed to act
            // as cancel, and the separate Cancel button is hidden.
            WebReceiversViewModel = new WebReceiversViewModel();
            // We are only going to display a close button
            OkText = Console.CommonControls.Properties.Resources.Button_Close;
            OkButtonAllowsCancel = true;
            CancelButtonVisibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Gets the web receivers view model.
        /// </summary>
        /// <value>The web receivers view model.</value>
        public WebReceiversViewModel WebReceiversViewModel { get; private set; }

        internal void InitializeViewModel(StoreSiteSummary storeSummary)
        {
            // storeSummary must not be null, because its IIS details are read first for logging
            // and the title.
            Logger.TraceInfo("ConfigureReceiverWebDialogViewModel.InitializeViewModel: {0}",storeSummary.IISSiteDetails.FriendlyName);

            WindowTitle = string.Format(Resources.ConfigureReceiverWebDialog_Title, storeSummary.IISSiteDetails.FriendlyName);
            Description = string.Format(Resources.ConfigureReceiverWebDialog_Description, storeSummary.IISSiteDetails.FriendlyName);
           
            // The store is set on this dialog before the child view model is initialized with it
            // and given this dialog as its owner.
            SetStore(storeSummary);
            WebReceiversViewModel.InitializeViewModel(storeSummary,this);
        }

        /// <summary>
        /// Save changes that have been made to the dialog. This is only called if the dialog is valid.
        /// </summary>
        protected override void SaveChangesInternal()
        {
        }

        /// <summary>
        /// Validates this dialog
        /// </summary>
        protected override void ValidateInternal()
        {
            IsValid = true;
        }
    }
}
