using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Stores.Controllers;
using Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig.VServerDisplay;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils;
using System.Linq;
using System.Windows;

namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageGateways
{
	using Stores.Controllers;
	/// <summary>
	/// Opens the vServer import dialog and, on OK, reloads gateways from the store and pushes them
	/// into the owning view model.
	/// </summary>
	class ShowNetScalerDefinitionSelectionDialogCommand : CommandBase<ManageGatewaysDialogViewModel>
	{
		public ShowNetScalerDefinitionSelectionDialogCommand(ManageGatewaysDialogViewModel viewModel) : base(viewModel)
		{
			ControlViewModel = viewModel;
		}

		private ManageGatewaysDialogViewModel ControlViewModel { get; set; }

		public override bool CanExecute(object parameter)
		{
			return true;
		}

		public override void Execute(object parameter)
		{
			using (var dialog = new MMCDialogHost<ImportAndSelectVServerDialog, ImportAndSelectVServerViewModel>())
			{
				// Gives the import dialog the owning Manage Gateways view model as its data model.
				dialog.ViewModel.dataModel = this.ControlViewModel;

				var dialogResult = dialog.ShowDialog();
				if (dialogResult == System.Windows.Forms.DialogResult.OK)
				{
					// The roaming data is refreshed before GetGateways, so the list read next
					// includes the imported gateways.
					StoresController.RefreshRoaming();
					var gateways = StoresController.GetGateways(true);

					//Trigger gateway set here as the dialog close will trigger save causing another save of the info incorrectly making it back to the control view model
					ControlViewModel.GatewaysViewModel.SetGateways(gateways, true);

					//Forward update to the window so the controller receives the NetScaler changes
					StoresController.RaiseServiceChangedEvent(ControlViewModel.GatewaysViewModel.Gateways.ToList());
				}
			}
		}
	}
}
