using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Stores.Controllers;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using System;
using System.Windows;
using System.Windows.Input;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Extensions;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using System.Windows.Forms;
namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageGateways
{
	/// <summary>
	/// A view model for the Manage Gateways dialog.
	/// </summary>
	public class ManageGatewaysDialogViewModel : DialogViewModelBase
	{
		/// <summary>
		/// Created lazily on first access and then reused, so every binding gets the same command
		/// instance.
		/// </summary>
		private ICommand showNetScalerImportWizardCommand;

		/// <summary>
		/// Default constructor.
		/// </summary>
		public ManageGatewaysDialogViewModel()
			: base(IoC.Resolve<IMessageBoxProvider>())
		{
			WindowTitle = Resources.ManageGatewaysDialog_Title;
			Description = Resources.ManageGatewaysDialog_Description;
			GatewaysViewModel = new GatewaysViewModel();

			//Setup - show the import option if the NetScaler import features are toggled
			CancelButtonVisibility = Visibility.Collapsed;
			OkButtonAllowsCancel = true;
			OkText = Obrotro.Console.CommonControls.Properties.Resources.Button_Close;

			// The import button is shown only when both feature toggles are enabled; either one
			// off hides it.
			DisplayImportOption = IoC.Resolve<IFeatureToggleState>().IsEnabled("Obrotro.DeliveryServices.Admin.NetScalerImport") && IoC.Resolve<IFeatureToggleState>().IsEnabled("Obrotro.StoreFront.Roaming.NetScalerConfiguration");
		}

		/// <summary>
		/// The gateways model for this dialog.
		/// </summary>
		public GatewaysViewModel GatewaysViewModel { get; private set; }

		/// <summary>
		/// Control visibility of the import NetScaler option.
		/// </summary>
		public bool DisplayImportOption { get; private set; }

		/// <summary>
		/// Nothing to save here; gateway changes are applied by the commands that make them, such
		/// as the import.
		/// </summary>
		protected override void SaveChangesInternal()
		{
		}

		/// <summary>
		/// Validate the view model - all validation information is handled
		/// by the view since its contained within text boxes, etc.  From the
		/// view model perspective, the controls are always valid.
		/// </summary>
		protected override void ValidateInternal()
		{
			// Always valid, so the single Close button is never disabled.
			IsValid = true;
		}

		/// <summary>
		/// Command used to show the gateway import wizard.
		/// </summary>
		public ICommand ShowGatewayImportWizardCommand
		{
			get
			{
				if (showNetScalerImportWizardCommand == null)
				{
					showNetScalerImportWizardCommand = new ShowNetScalerDefinitionSelectionDialogCommand(this);
				}
				return showNetScalerImportWizardCommand;
			}
		}
	}
}
