/*
 * Code-behind for the gateway appliance wizard page, registered with the wizard under the
 * GatewayAppliancePage id.
 */
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Stores.CreateGateway.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.Controls.Gateways;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways
{
	public partial class AppliancePage : WizardPageBase
	{
		public const string PageId = "GatewayAppliancePage";

		public AppliancePage() : base( PageId )
		{
			InitializeComponent();
		}

		public AppliancePage(ApplianceViewModel viewModel) : this()
		{
			// The view model receives this page's Dispatcher before it becomes the DataContext.
			viewModel.Dispatcher = Dispatcher;
			DataContext = viewModel;
		}
	}
}
