namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ClientInterfaceSettings
{
    using System.Windows;
    using System.Windows.Controls;

    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
    using Obrotro.DeliveryServices.Admin.Stores.Properties;

    /// <summary>
    /// Interaction logic for ClientInterfaceSettingsPage.xaml
    /// </summary>
    public partial class ClientInterfaceSettingsPage : WizardPageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ClientInterfaceSettingsPage"/> class.
        /// </summary>
        public ClientInterfaceSettingsPage()
            : base("WebReceiverClientInterfaceSetting")
        {
            // Builds the controls declared in the markup; the other constructor chains here so it
            // always runs first.
            this.InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientInterfaceSettingsPage"/> class.
        /// </summary>
        /// <param name="viewModel">View model.</param>
        public ClientInterfaceSettingsPage(ClientInterfaceSettingsViewModel viewModel)
            : this()
        {
            // The view model gets the page's dispatcher before it becomes the data context, so it
            // is set before any binding reads the view model.
            viewModel.Dispatcher = this.Dispatcher;
            // Setting the data context is what connects the bindings in the page markup to this
            // view model.
            this.DataContext = viewModel;
        }
    }
}
