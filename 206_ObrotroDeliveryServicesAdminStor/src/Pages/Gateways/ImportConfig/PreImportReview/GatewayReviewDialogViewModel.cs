using System;
using System.Windows;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.StoreFront.Model;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig.PreImportReview
{
    /// <summary>
    /// Interacts with the UI and PreImportReiview
    /// </summary>
    public class GatewayReviewDialogViewModel : DialogViewModelBase
    {
        private GatewayReviewControlViewModel reviewControlVm;

        /// <summary>
        /// Initializes a new instance of the GatewayReviewDialogViewModel
        /// </summary>
        /// <param name="messageBoxProvider"></param>
        public GatewayReviewDialogViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            // Stays null until InitializeViewModel supplies the parent's instance.
            this.ReviewControlVm = null;
            // Done once in the constructor. Cancel is hidden and disabled and OK is relabelled,
            // which leaves the dialog with a single close button.
            this.DisplaySettings();
        }

        /// <summary>
        /// Gets/sets the review control vm
        /// </summary>
        public GatewayReviewControlViewModel ReviewControlVm
        {
            get
            {
                return this.reviewControlVm;
            }
            private set
            {
                this.reviewControlVm = value;
                // The notification lets a control bound before InitializeViewModel pick up the
                // instance that is set later.
                this.InvokePropertyChanged("ReviewControlVm");
            }
        }

        /// <summary>
        /// Gets/sets the parent view model
        /// </summary>
        public PreImportReviewViewModel ParentViewModel { get; set; }

        /// <summary>
        /// Initializes the view model with a parent view model
        /// </summary>
        /// <param name="parentViewModel"></param>
        public void InitializeViewModel(PreImportReviewViewModel parentViewModel)
        {
            if (parentViewModel == null)
            {
                throw new ArgumentNullException("parentViewModel");
            }

            this.ParentViewModel = parentViewModel;
            // Shares the parent's PreviewControlVm instance rather than building a new one, so the
            // dialog shows the same gateway as the wizard page.
            this.ReviewControlVm = parentViewModel.PreviewControlVm;
        }

        #region Overrides

        /// <summary>
        /// Saves changes
        /// </summary>
        protected override void SaveChangesInternal()
        {
            
        }

        /// <summary>
        /// Validates
        /// </summary>
        protected override void ValidateInternal()
        {
            // Nothing in this dialog is editable, so validation always passes and never blocks
            // closing.
            IsValid = true;
            InvalidReason = string.Empty;
        }

        private void DisplaySettings()
        {
            CancelButtonEnabled = false;
            CancelButtonVisibility = Visibility.Collapsed;
            OkText = Resources.GatewayImportPreview_Dialog_CloseButtonText;
        }

        #endregion
    }
}
