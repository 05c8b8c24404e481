/*
 * Code-behind for the online-integration wizard page. The view-model constructor first runs the
 * parameterless one, which builds the XAML, then hands the view model this page's dispatcher for
 * SetStore and binds it as DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.OnlineIntegration
{
    /// <summary>
    /// Interaction logic for ConfigureOnlineIntegrationPage.xaml
    /// </summary>
    public partial class ConfigureOnlineIntegrationPage : WizardPageBase
    {
        public ConfigureOnlineIntegrationPage() : base("ConfigureOnlineIntegrationPageId")
        {
            InitializeComponent();
        }

        public ConfigureOnlineIntegrationPage(ConfigureOnlineIntegrationViewModel viewModel)
            : this()
        {
            viewModel.Dispatcher = this.Dispatcher;
            this.DataContext = viewModel;
        }

    }
}
