/*
 * Code-behind for the gateway general settings wizard page. Constructing it with a view model
 * passes the page's Dispatcher to that view model before binding it as DataContext.
 */
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Stores.CreateGateway.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways
{
	public partial class GeneralSettingsPage : WizardPageBase
	{
		public const string PageId = "GatewayGeneralSettingsPage";

		public GeneralSettingsPage() : base( PageId )
		{
			InitializeComponent();
		}

		public GeneralSettingsPage(GeneralSettingsViewModel viewModel) : this()
		{
			viewModel.Dispatcher = Dispatcher;
			DataContext = viewModel;
		}
	}
}
