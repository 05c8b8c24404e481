/*
 * WPF wizard page for the web session timeout setting. It loads its XAML, and when given a view
 * model it passes the page's Dispatcher to it and binds it as DataContext.
 */
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ConfigureSessionTimeout
{
    /// <summary>
    /// Session Timeout configuration page
    /// </summary>
    public partial class ConfigureSessionTimeoutPage : WizardPageBase
    {
        public ConfigureSessionTimeoutPage()
            : base("WebReceiverWebSessionTimeoutPage")
        {
            this.InitializeComponent();
        }

        public ConfigureSessionTimeoutPage(ConfigureSessionTimeoutViewModel viewModel)
            : this()
        {
            viewModel.Dispatcher = Dispatcher;
            DataContext = viewModel;
        }
    }
}
