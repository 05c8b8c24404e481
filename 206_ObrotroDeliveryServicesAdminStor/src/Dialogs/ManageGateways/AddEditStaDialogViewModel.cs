using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;

namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageGateways
{
	/// <summary>
	/// A view model used to add or edit a STA server on a gateway.
	/// </summary>
	public class AddEditStaDialogViewModel : DialogViewModelBase
	{
		/// <summary>
		/// Same add or edit pattern as AddEditServerDialogViewModel, with STA entries and an
		/// optional validation secret added.
		/// </summary>
		private string staAddress;
		private bool staValidationEnabled;
		public string staValidationSecret;
		private string originalStaAddress;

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
		/// STA Validation textbox checkbox text.
		/// </summary>
		public String StaValidationEnabledCheckboxText { get; set; }

		/// <summary>
		/// STA validation secret label.
		/// </summary>
		public string StaValidationSecretLabel { get; set; }

		/// <summary>
		///  STA help text.
		/// </summary>
		public string StaHelpText { get; set; }

		/// <summary>
		/// Delegate used for custom validation.  The 4th parameter is
		/// the invalid reason the validation fails.
		/// </summary>
		public CustomValidationDelegate<string, string, IEnumerable<string>, string> CustomValidationMethod { get; set; }

		/// <summary>
		/// A list of the current servers with text used for validation at a later
		/// point in time.
		/// </summary>
		public ObservableCollection<SecureTicketAuthority> CurrentStaList { get; set; }

		/// <summary>
		/// Constructor used by the Client type dialogs.
		/// </summary>
		/// <param name="messageBoxProvider">An instance of the message box provider.</param>
		public AddEditStaDialogViewModel(IMessageBoxProvider messageBoxProvider)
			: base(messageBoxProvider)
		{
			// An empty original STA address means adding rather than editing.
			OriginalStaAddress = "";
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
			if (CustomValidation)
			{
				Logger.TraceInfo("Custom validation specified");
				if (CustomValidationMethod != null)
				{
					// CurrentStaList must not be null here; only each entry's StaUrl is compared,
					// so the validation settings of other STAs play no part.
					isValid = CustomValidationMethod(StaAddress, OriginalStaAddress, CurrentStaList.Select(item => item.StaUrl),
													out invalidReason);
				}
			}
			else
			{
				string urlToValidate = GeneratedUrl();
				// Unlike the custom branch, which gets the bare StaAddress, this check uses the
				// generated URL with ResourceURL appended.
				var validator = new UrlValidator { InitialUrl = OriginalStaAddress, InvalidUrls = CurrentStaList.Select(item => item.StaUrl) };
				var result = validator.Validate(urlToValidate);
				isValid = result == UrlValidationResult.Valid;
				invalidReason = result.InvalidReason;
			}

			IsValid = isValid;
			InvalidReason = invalidReason;
		}

		/// <summary>
		/// The original server address used to set this dialog.
		/// </summary>
		public string OriginalStaAddress
		{
			get { return originalStaAddress; }
			set { originalStaAddress = (value != null) ? value.Trim() : null; }
		}

		/// <summary>
		/// The server address.
		/// </summary>
		public string StaAddress
		{
			get { return staAddress; }
			set
			{
				staAddress = (value != null) ? value.Trim() : null;
				InvokePropertyChanged("StaAddress");
			}
		}

		/// <summary>
		/// Indicates if STA validation is enabled.
		/// </summary>
		public bool StaValidationEnabled
		{
			get { return staValidationEnabled; }
			set
			{
				// Raises a change only when the value really differs, which avoids loops with the
				// two-way checkbox binding.
				if (staValidationEnabled != value)
				{
					staValidationEnabled = value;
					InvokePropertyChanged("StaValidationEnabled");
				}
			}
		}

		/// <summary>
		/// The STA validation secret.
		/// </summary>
		public string StaValidationSecret
		{
			get { return staValidationSecret; }
			set
			{
				// The comparison is made before trimming, so setting a value that differs only by
				// outer whitespace stores the same trimmed text and still raises a change.
				if (staValidationSecret != value)
				{
					staValidationSecret = (value != null) ? value.Trim() : null;
					InvokePropertyChanged("StaValidationSecret");
				}
			}
		}

		/// <summary>
		/// Generate URL from the Server Address and URL parameters.
		/// </summary>
		public string GeneratedUrl()
		{
			string genUrl = StaAddress;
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
