/*
 * Holds the state of the add/edit trusted URL dialog and decides whether the entered URL can be
 * accepted. Before the dialog is shown, the hosting command sets CurrentTrustedUrlList and, when
 * editing, OriginalTrustedUrl. ValidateInternal normalises TrustedUrl and checks it against those
 * two values through UrlValidator. SaveChangesInternal does nothing; the commands read TrustedUrl
 * back after OK.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.AppShortcuts
{
    using System.Collections.ObjectModel;

    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
    using Obrotro.DeliveryServices.Admin.Presentation.Model;
    using Obrotro.DeliveryServices.Admin.Utils;

    public class AddEditTrustedUrlsViewModel : DialogViewModelBase
    {
        private string trustedUrl;
        private string originalTrustedUrl;

        public AddEditTrustedUrlsViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            this.TrustedUrl = this.OriginalTrustedUrl = null;
        }

        public Collection<string> CurrentTrustedUrlList { get; set; }

        public string OriginalTrustedUrl
        {
            get
            {
                return this.originalTrustedUrl;
            }

            set
            {
                this.originalTrustedUrl = value == null ? null : value.Trim().TrimEnd('/');
            }
        }

        public string TrustedUrl
        {
            get
            {
                return this.trustedUrl;
            }

            set
            {
                // Null becomes an empty string, so ValidateInternal can call Trim without a null
                // check. The constructor's null assignment therefore leaves an empty string here.
                this.trustedUrl = value == null ? string.Empty : value.Trim();
                this.InvokePropertyChanged("TrustedUrl");
            }
        }

        protected override void ValidateInternal()
        {
            // Trailing slashes are dropped to match how OriginalTrustedUrl is stored.
            var userSafeTrustedUrl = this.TrustedUrl.Trim().TrimEnd('/');

            // An edit that leaves the URL unchanged is accepted at once. When adding,
            // OriginalTrustedUrl is null and the input is never null, so this shortcut is not
            // taken.
            if (this.OriginalTrustedUrl == userSafeTrustedUrl)
            {
                this.IsValid = true;
                return;
            }

            if (UrlHelper.IsValidUri(userSafeTrustedUrl) && !string.IsNullOrEmpty(userSafeTrustedUrl))
            {
                // Only a well-formed, non-empty URL is replaced by its path-stripped form.
                // StripPath is applied to the raw TrustedUrl, not to the slash-trimmed copy.
                userSafeTrustedUrl = UrlHelper.StripPath(this.TrustedUrl);
            }
            
            var urlValidator = new UrlValidator
                                          {
                                              InitialUrl = this.OriginalTrustedUrl,
                                              InvalidUrls = this.CurrentTrustedUrlList
                                          };

            // The validator receives the original URL and the current list. Any result other than
            // Valid makes the dialog invalid and copies the result's reason.
            var result = urlValidator.Validate(userSafeTrustedUrl);
            this.IsValid = result == UrlValidationResult.Valid;

            if (!this.IsValid)
            {
                this.InvalidReason = result.InvalidReason;
            }
        }

        protected override void SaveChangesInternal()
        {
        }
    }
}
