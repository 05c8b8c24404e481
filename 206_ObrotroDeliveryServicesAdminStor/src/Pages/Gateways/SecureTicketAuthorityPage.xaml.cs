/*
 * Wizard page bound to a SecureTicketAuthorityViewModel and registered with the base under its
 * PageId. The view-model constructor first chains to the parameterless one to load the XAML, then
 * gives the view model this page's Dispatcher and binds it as DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Stores.CreateGateway.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways
{
    /// <summary>
    /// Interaction logic for SecureTicketAuthorityPage.xaml
    /// </summary>
    public partial class SecureTicketAuthorityPage : WizardPageBase
    {
        public const string PageId = "GatewaySecureTicketAuthorityPage";

        public SecureTicketAuthorityPage()
            : base(PageId)
        {
            this.InitializeComponent();
        }

        public SecureTicketAuthorityPage(SecureTicketAuthorityViewModel viewModel)
            : this()
        {
            viewModel.Dispatcher = Dispatcher;
            DataContext = viewModel;
        }
    }
}
