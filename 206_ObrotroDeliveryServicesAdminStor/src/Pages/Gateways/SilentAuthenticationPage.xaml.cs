/*
 * Wizard page bound to a SilentAuthenticationViewModel and registered with the base under its
 * PageId. The view-model constructor first chains to the parameterless one to load the XAML, then
 * assigns this page's Dispatcher to the view model and makes it the DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Stores.CreateGateway.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways
{
    /// <summary>
    /// Interaction logic for SilentAuthenticationPage.xaml
    /// </summary>
    public partial class SilentAuthenticationPage : WizardPageBase
    {
        public const string PageId = "SilentAuthenticationPage";

        public SilentAuthenticationPage()
             : base(PageId)
        {
            this.InitializeComponent();
        }

        public SilentAuthenticationPage(SilentAuthenticationViewModel viewModel)
            : this()
        {
            viewModel.Dispatcher = Dispatcher;
            DataContext = viewModel;
        }
    }
}
