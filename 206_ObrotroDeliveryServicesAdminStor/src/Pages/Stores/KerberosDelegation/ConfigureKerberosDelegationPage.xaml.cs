/*
 * Code-behind for the Kerberos delegation wizard page. The view-model constructor chains to the
 * parameterless one to build the XAML, then gives the view model this page's dispatcher and binds
 * it as DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.KerberosDelegation
{
    public partial class ConfigureKerberosDelegationPage : WizardPageBase
    {
        public ConfigureKerberosDelegationPage(): base("ConfigureKerberosDelegationPageId")
        {
            InitializeComponent();
        }

        public ConfigureKerberosDelegationPage(ConfigureKerberosDelegationViewModel viewModel) : this()
        {
            viewModel.Dispatcher = this.Dispatcher;
            this.DataContext = viewModel;
        }

    }
}
