using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Stores.Pages;
using Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig;
using Microsoft.ManagementConsole;
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageGateways
{
	/// <summary>
	/// A dialog used to add or edit a sever to a control.  This dialog can store query string pieces and allow
	/// for custom validation to be used as well when necessary.
	/// </summary>
	public partial class AddEditServerDialog : MMCOkCancelDialog<AddEditServerDialogViewModel>
	{
		/// <summary>
		/// Create a new instance of the Add/Edit server dialog.
		/// </summary>
		public AddEditServerDialog()
		{
			// The view model is initialised only after InitializeComponent, once the XAML tree
			// built from the markup exists.
			InitializeComponent();
			InitializeViewModel();
		}
	}
}
