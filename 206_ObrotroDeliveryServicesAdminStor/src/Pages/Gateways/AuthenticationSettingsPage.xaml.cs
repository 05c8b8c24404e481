/*
 * Code-behind for the gateway authentication settings wizard page. The view-model constructor
 * first runs the default one, then hands the page's Dispatcher to the view model and binds it as
 * DataContext.
 */
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Stores.CreateGateway.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways
{
	public partial class AuthenticationSettingsPage : WizardPageBase
	{
		public const string PageId = "AuthenticationSettingsPage";

		public AuthenticationSettingsPage() : base( PageId )
		{
			InitializeComponent();
		}

		public AuthenticationSettingsPage(AuthenticationSettingsViewModel viewModel) : this()
		{
			viewModel.Dispatcher = Dispatcher;
			DataContext = viewModel;
		}
	}
}
