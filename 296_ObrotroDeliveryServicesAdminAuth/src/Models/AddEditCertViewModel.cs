/*
 * View model for the dialog that adds or edits one certificate entry, given as a thumbprint and a
 * subject name, in a parent SAML info view model. Initialise must run first: it records the mode
 * and parent, and in edit mode it copies the parent's selected certificate into the bound
 * properties. ValidateInternal then checks those properties against the parent's list.
 * SaveChangesInternal packs the values into CertData.
 */
using System;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using System.Text.RegularExpressions;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Models
{
    class AddEditCertViewModel : DialogViewModelBase
    {
        bool isEdit;
        SamlInfoViewModel parent;
        private string thumbprint;
        private string subjectName;

        public AddEditCertViewModel(Presentation.Dialogs.CustomMessageBox.IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
        }

        /// <summary>
        /// In add mode both properties stay null, so validation fails until the user fills them. In
        /// edit mode parent.SelectedCert must be non-null.
        /// </summary>
        public void Initialise(bool isForEdit, SamlInfoViewModel viewModel)
        {
            isEdit = isForEdit;
            parent = viewModel;
            if (isEdit)
            {
                SubjectName = parent.SelectedCert.SubjectName;
                Thumbprint = parent.SelectedCert.Thumbprint;
            }
        }

        /// <summary>
        /// Each failing check overwrites InvalidReason, so the message from the last failure is the
        /// one shown. With a null thumbprint, the missing-thumbprint message is replaced by the
        /// invalid-thumbprint one, because OnlyHexInString(null) is false.
        /// </summary>
        protected override void ValidateInternal()
        {
            IsValid = true;
            if (string.IsNullOrEmpty(Thumbprint))
            {              
                IsValid = false;
                InvalidReason = Properties.Resources.AddEditCertViewModelMissingThumbprintErrorMessage;
            }
            if (string.IsNullOrEmpty(SubjectName))
            {
                IsValid = false;
                InvalidReason = Properties.Resources.AddEditCertViewModelMissingSubjectErrorMessage;
            }
            if (!OnlyHexInString(Thumbprint))
            {
                IsValid = false;
                InvalidReason = Properties.Resources.AddEditCertViewModelInvalidThumbprintErrorMessage;
            }
            // Only applies when adding. It uses a case-sensitive string comparison of subject
            // names, so an edit can keep its own subject name.
            if(!isEdit && parent.Certs.Any(x => x.SubjectName.Equals(subjectName)))
            {
                IsValid = false;
                InvalidReason = Properties.Resources.DuplicateCertificateAddErrorMessage;
            }
        }

        public CertDataModel CertData
        {
            get;
            set;
        }

        public string Thumbprint
        {
            get { return thumbprint; }
            set
            {
                thumbprint = value;
                InvokePropertyChanged("Thumbprint");
            }
        }

        public string SubjectName
        {
            get { return subjectName; }
            set
            {
                subjectName = value;
                InvokePropertyChanged("SubjectName");
            }
        }

        protected override void SaveChangesInternal()
        {
            // CertData stays null until this runs, and each save creates a new object from the
            // current values.
            CertData = new CertDataModel(this.Thumbprint, this.SubjectName);
        }

        private bool OnlyHexInString(string test)
        {
            // Requires one or more hex digits and nothing else. "A1b2" passes, while "A1 B2",
            // "0x1F" and "" fail.
            return test != null && Regex.IsMatch(test, @"\A\b[0-9a-fA-F]+\b\Z");
        }
    }
}
