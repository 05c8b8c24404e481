using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using System;
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.Admin.Presentation;
using System.Linq;
namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageGateways
{
	/// <summary>
	/// A view model used to add or edit a server address.
	/// </summary>
	public class AddEditServerDialogViewModel : DialogViewModelBase
	{
		/// <summary>
		/// Both address fields are stored trimmed; null stays null.
		/// </summary>
		private string serverAddress;
		private string originalServerAddress;

		/// <summary>
		/// Label for the address text box.
		/// </summary>
		public String AddressLabel { get; set; }

		/// <summary>
		/// Resource URL used to test against the control.
		/// </summary>
		public String ResourceURL { get; set; }

		/// <summary>
		/// Help text to display on the screen.
		/// </summary>
		public String HelpText { get; set; }

		/// <summary>
		/// Indicate if this dialog needs a custom validation.  We don't
		/// always know ahead of time what kind of validation we need.
		/// </summary>
		public bool CustomValidation { get; set; }

		/// <summary>
		/// Delegate used for custom validation.  The 4th parameter is
		/// the invalid reason the validation fails.
		/// </summary>
		public CustomValidationDelegate<string, string, IEnumerable<string>, string> CustomValidationMethod { get; set; }

		/// <summary>
		/// A list of the current servers with text used for validation at a later
		/// point in time.
		/// </summary>
		public ObservableCollection<string> CurrentServerList { get; set; }

		/// <summary>
		/// Constructor used by the Client type dialogs.
		/// </summary>
		/// <param name="messageBoxProvider">An instance of the message box provider.</param>
		public AddEditServerDialogViewModel(IMessageBoxProvider messageBoxProvider)
			: base(messageBoxProvider)
		{
			// An empty original address means the dialog is adding a server rather than editing
			// one.
			OriginalServerAddress = "";
			CustomValidation = false;
		}


		/// <summary>
		/// Validate the view model.
		/// </summary>
		protected override void ValidateInternal()
		{
			base.ValidateInternal();

			// Validation logic for the URL
			var isValid = true;
			string invalidReason = null;
			// With CustomValidation set but no delegate assigned, nothing is checked and the
			// address stays valid with no reason.
			if (CustomValidation)
			{
				Logger.TraceInfo("Custom validation specified");
				if (CustomValidationMethod != null)
				{
					// The custom check gets the bare ServerAddress. The default check below uses
					// GeneratedUrl, which appends ResourceURL.
					isValid = CustomValidationMethod(ServerAddress, OriginalServerAddress, CurrentServerList, out invalidReason);
				}
			}
			else
			{
				string urlToValidate = GeneratedUrl();
				// InitialUrl is passed with the list of current URLs so the validator can compare
				// the entry against the address being edited; InvalidUrls holds the current server
				// list.
				var validator = new UrlValidator { InitialUrl = OriginalServerAddress, InvalidUrls = CurrentServerList };
				var result = validator.Validate(urlToValidate);
				isValid = result == UrlValidationResult.Valid;
				invalidReason = result.InvalidReason;
			}
			
			// IsValid and InvalidReason are both set from whichever branch ran, so an old reason
			// never outlives a new result.
			IsValid = isValid;
			InvalidReason = invalidReason;
		}

		/// <summary>
		/// The original server address used to set this dialog.
		/// </summary>
		public string OriginalServerAddress
		{
			get { return originalServerAddress; }
			set { originalServerAddress = (value != null) ? value.Trim() : null; }
		}

		/// <summary>
		/// The server address.
		/// </summary>
		public string ServerAddress
		{
			get { return serverAddress; }
			set
			{
				serverAddress = (value != null) ? value.Trim() : null;
				InvokePropertyChanged("ServerAddress");
			}
		}

		/// <summary>
		/// Generate URL from the Server Address and URL parameters.
		/// </summary>
		public string GeneratedUrl()
		{
			string genUrl = ServerAddress;
			if (ResourceURL.StartsWith("/"))
			{
				genUrl = genUrl?.TrimEnd('/');
			}
			return (genUrl + ResourceURL).Trim();
		}

		/// <summary>
		/// Save changes - this is only used for the default add function to sites.  We need to
		/// first add our changes and then close.  In the case of cancellation, we never call
		/// save changes and the add changes are then discarded.
		/// </summary>
		protected override void SaveChangesInternal()
		{
		}

		/// <summary>
		/// Delegate for custom validation logic.
		/// </summary>
		/// <typeparam name="T1">URL to test for</typeparam>
		/// <typeparam name="T2">Original URL to test for.</typeparam>
		/// <typeparam name="T3">List of other URLs to test against.</typeparam>
		/// <typeparam name="T4">Invalid reason that will be displayed to the user.</typeparam>
		/// <param name="urlToValidate">The URL to validate.</param>
		/// <param name="initialUrl">The initial URL to check against.</param>
		/// <param name="urlsList">List of URLs to validate from.</param>
		/// <param name="invalidReason">Invalid reason to return to the view.</param>
		/// <returns>Is the URL valid or not.</returns>
		public delegate bool CustomValidationDelegate<T1, T2, T3, T4>(T1 urlToValidate, T2 initialUrl, T3 urlsList,
																	  out T4 invalidReason);

	}
}
