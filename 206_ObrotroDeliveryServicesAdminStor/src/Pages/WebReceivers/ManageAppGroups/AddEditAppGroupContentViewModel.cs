/*
 * Backs a dialog for entering a single text entry in an app group's list, either as a new entry or
 * as an edit of the parent's selected one. InitializeDialog must run first, because it stores the
 * parent AddEditAppGroupViewModel whose Items validation later reads. ValidateInternal rejects an
 * empty value or one already present in those Items.
 */
using System;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ManageAppGroups
{
    public class AddEditAppGroupContentViewModel : DialogViewModelBase
    {
        #region Constructors

        public AddEditAppGroupContentViewModel()
            : base(IoC.Resolve<Admin.Presentation.Dialogs.CustomMessageBox.IMessageBoxProvider>())
        {
            this.Description = Resources.AddEditAppGroupContentDialog_DescriptionText;
            this.LabelText = Resources.AddEditAppGroupContentDialog_Name_LabelText;
        }

        #endregion

        #region Properties

        private string content;
        public string Content
        {
            get
            {
                return this.content;
            }
            set
            {
                // Trimming on every set means "  Sales " is stored as "Sales", and whitespace-only
                // input becomes an empty string that validation rejects. Null stays null.
                this.content = value == null ? null : value.Trim();
                this.InvokePropertyChanged("Content");
            }
        }

        private string labelHeader;
        public string LabelText
        {
            get
            {
                return this.labelHeader;
            }
            set
            {
                this.labelHeader = value;
                this.InvokePropertyChanged("LabelText");
            }
        }

        /// <summary>
        /// Set only by InitializeDialog. Both edit mode and validation read it, so it must be
        /// assigned before either runs.
        /// </summary>
        private AddEditAppGroupViewModel ParentViewModel
        {
            get;
            set;
        }

        #endregion

        #region Public Functions

        public void InitializeDialog(AddEditAppGroupViewModel parentViewModel, bool isForAdd = true)
        {
            this.ParentViewModel = parentViewModel;
            this.WindowTitle = isForAdd ? Resources.AddEditAppGroupContentDialog_WindowTitle_Add :
                Resources.AddEditAppGroupContentDialog_WindowTitle_Edit;

            // Only edit mode copies the parent's SelectedItem into Content, so an add dialog
            // starts blank.
            if (!isForAdd)
            {
                this.Content = this.ParentViewModel.SelectedItem;
            }
        }

        /// <summary>
        /// Validates the form and sets the validity flags.
        /// </summary>
        protected override void ValidateInternal()
        {
            // Initialize values
            this.IsValid = true;
            this.InvalidReason = string.Empty;

            // This check comes first so the duplicate search never runs on a null or empty value.
            if (string.IsNullOrEmpty(this.Content))
            {
                this.IsValid = false;
                this.InvalidReason = Resources.AddEditAppGroupContentDialog_ErrorMsg_Empty;
                return;
            }

            // Check for duplicate
            bool isDup = this.ParentViewModel.Items.Any(item => item.Equals(this.Content, StringComparison.InvariantCultureIgnoreCase));

            // The search ignores case under the invariant culture, so "sales" counts as a
            // duplicate of an existing "Sales".
            if (isDup)
            {
                this.IsValid = false;
                this.InvalidReason = Resources.AddEditAppGroupContentDialog_ErrorMsg_AlreadyExists;
            }
        }

        /// <summary>
        /// Saves the changes user has made in the dialog.
        /// </summary>
        protected override void SaveChangesInternal()
        {
        }
        #endregion
    }
}
