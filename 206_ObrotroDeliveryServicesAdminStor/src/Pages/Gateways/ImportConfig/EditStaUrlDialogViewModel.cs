/*
 * Holds and validates the single URL edited in the STA URL dialog. InitializeViewModel seeds it
 * from the parent resolver's selected STA, and validation normalizes and checks it. Saving does
 * nothing here because the calling command copies EditedStaUrl back itself after OK.
 */
using System;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Model;
using Obrotro.DeliveryServices.Admin.Utils;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig
{
    public class EditStaUrlDialogViewModel : DialogViewModelBase
    {
        private string editedStaUrl;

        public EditStaUrlDialogViewModel()
            : base(IoC.Resolve<Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox.IMessageBoxProvider>())
        {
            EditedStaUrl = null;
        }

        public STAResolverViewModel ParentViewModel { get; set; }

        /// <summary>
        /// Must run before validation, because the constructor leaves EditedStaUrl null and
        /// ValidateInternal calls Trim on it; the parent's SelectedSta must also be non-null.
        /// </summary>
        public void InitializeViewModel(STAResolverViewModel parentViewModel)
        {
            if (parentViewModel == null)
            {
                throw new ArgumentNullException("parentViewModel");
            }

            ParentViewModel = parentViewModel;
            EditedStaUrl = parentViewModel.SelectedSta.UpdatedUrl;
        }

        public string EditedStaUrl
        {
            get
            {
                return editedStaUrl;
            }

            set
            {
                if (value != editedStaUrl)
                {
                    editedStaUrl = value;
                    InvokePropertyChanged("EditedStaUrl");
                }
            }
        }

        protected override void ValidateInternal()
        {
            IsValid = true;
            InvalidReason = string.Empty;
            // Surrounding whitespace and any number of trailing '/' characters are removed first,
            // so they do not affect the result.
            string trimmedUrl = EditedStaUrl.Trim().TrimEnd(new char[] { '/' });

            if (UrlHelper.IsValidUri(trimmedUrl) && !String.IsNullOrEmpty(trimmedUrl))
            {
                // For a well-formed URI, the path is stripped from the original untrimmed
                // EditedStaUrl rather than from trimmedUrl, and that result is what the validator
                // checks.
                trimmedUrl = UrlHelper.StripPath(EditedStaUrl);
            }
            UrlValidator validator = new UrlValidator();
            UrlValidationResult validationResult = validator.Validate(trimmedUrl);
            // Only UrlValidationResult.Valid passes; any other result supplies the InvalidReason
            // text for the dialog.
            IsValid = validationResult == UrlValidationResult.Valid;
            if (!IsValid)
            {
                InvalidReason = validationResult.InvalidReason;
            }
        }

        protected override void SaveChangesInternal()
        {
            // Intentionally left blank
        }
    }
}
