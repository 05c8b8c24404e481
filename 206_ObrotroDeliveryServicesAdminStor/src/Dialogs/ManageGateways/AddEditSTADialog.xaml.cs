using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Stores.Pages;

namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageGateways
{
	/// <summary>
	/// A dialog used to add or edit a STA server to a Gateway.  This dialog can store query string pieces and allow
	/// for custom validation to be used as well when necessary.
	/// </summary>
	public partial class AddEditStaDialog : MMCOkCancelDialog<AddEditStaDialogViewModel>
	{
		/// <summary>
		/// Create a new instance of the Add/Edit server dialog.
		/// </summary>
		public AddEditStaDialog()
		{
			// Same order as the server dialog: build the XAML tree first, then the view model.
			InitializeComponent();
			InitializeViewModel();
		}
	}



	
}
