/*
 * View model for a dialog that enters one domain name, either new or replacing an existing entry.
 * Assigned names are trimmed, and setting InitialValue both seeds DomainName and switches the
 * caption to the edit text. Validation first rejects empty or malformed names, then names already
 * in the owning DomainsViewModel.Items, compared without regard to case. An unchanged name passes
 * even though it is in that list. Saving does nothing here.
 */
using System;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Dialogs.Domains
{
    public class AddEditDomainViewModel : DialogViewModelBase
    {
        private string domainName;
        private string initialValue;

        public AddEditDomainViewModel(IMessageBoxProvider messageBoxProvider) : base(messageBoxProvider)
        {
            DomainName = string.Empty;
        }

        public string InitialValue
        {
            get { return initialValue; }
            set
            {
                if (initialValue != value)
                {
                    initialValue = value;
                    // Goes through the DomainName setter, so the seed is trimmed and a change
                    // notification is raised.
                    DomainName = initialValue;
                }
            }
        }

        public string DomainName
        {
            get
            {
                return domainName;
            }
            set
            {
                // ' a.example ' is stored as 'a.example'; a null value throws here.
                var fixedupDomainName = value.Trim();
                // Compared after trimming, so edits that only add surrounding spaces raise no
                // notification.
                if (domainName == fixedupDomainName)
                {
                    return;
                }

                domainName = fixedupDomainName;
                InvokePropertyChanged("DomainName");
            }
        }
        
        protected override void ValidateInternal()
        {
            var validator = new UrlValidator { ForceEmptyPath = true };

            if (string.IsNullOrEmpty(DomainName) || !DomainNameValidator.IsValidDomainName(DomainName))
            {
                IsValid = false;
                InvalidReason = Properties.Resources.DomainForm_ValidateInternal_Enter_a_valid_domain;
                return;
            }

            // Editing 'A.com' to 'a.com' skips the duplicate check. Any other change reads
            // DomainsViewModel, which must be set by then.
            if (string.Compare(initialValue, DomainName, StringComparison.OrdinalIgnoreCase) != 0 && DomainsViewModel.Items.Any(d => string.Compare(d, DomainName, StringComparison.OrdinalIgnoreCase) == 0))
            {
                IsValid = false;
                InvalidReason = Properties.Resources.DomainForm_ValidateInternal_The_domain_you_have_specified_is_already_in_the_servers_list;
                return;
            }

            IsValid = true;
            InvalidReason = null;
        }

        protected override void SaveChangesInternal()
        {
            // Nothing to do here.
        }

        public virtual DomainsFormViewModel DomainsViewModel { get; set; }

        public string DomainCaption
        {
            get
            {
                if (!String.IsNullOrEmpty(initialValue))
                    return Properties.Resources.EditDomainForm_Domain_Name;
                else
                    return Properties.Resources.AddDomainForm_Domain_Name;
            }
        }
    }
}
