/*
 * Holds the text edited in the string dialog and hands cleaning and validation to an optional
 * helper. Assigning ParentViewModel copies the parent's selected item into both the initial and
 * current values. Helper must be set before that, or the values stay uncleaned. Without a Helper,
 * text passes through unchanged and validation always succeeds.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;

namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.StringDialog
{
    public class AddEditStringDialogViewModel : DialogViewModelBase
    {
        public AddEditStringDialogViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            // Helper is still null here, so both values are stored as plain empty strings.
            InitialStringValue = StringValue = string.Empty;
        }

        public bool IsEditMode { get; set; }

        public IAddEditRemoveListViewModel<string> ParentViewModel
        {
            get { return viewModel; }
            set
            {
                viewModel = value;
                // Each property receives SelectedItem and cleans it separately; a null parent
                // throws here.
                StringValue = InitialStringValue = viewModel.SelectedItem;
            }
        }

        public string Label { get; set; }

        public string InitialStringValue 
        {
            get { return initialStringValue; }
            private set { initialStringValue = CleanStringValue(value); }
        }

        public string StringValue
        {
            get { return stringValue; }
            set
            {
                // Compares against the uncleaned input, so text that differs only before cleaning
                // still raises a notification.
                if (stringValue != value)
                {
                    stringValue = CleanStringValue(value);
                    InvokePropertyChanged("StringValue");
                }
            }
        }

        public IAddEditStringDialogViewModelHelper Helper { get; set; }

        private string CleanStringValue(string value)
        {
            if (Helper != null)
                return Helper.CleanStringValue(value);
            return value;
        }

        private string stringValue;
        private string initialStringValue;
        private IAddEditRemoveListViewModel<string> viewModel;

        /// <summary>
        /// The helper's IsValid and InvalidReason are read after Validate(this) runs.
        /// </summary>
        protected override void ValidateInternal()
        {
            if (Helper != null)
            {
                Helper.Validate(this);

                IsValid = Helper.IsValid;
                InvalidReason = Helper.InvalidReason;
            }
            else
            {
                IsValid = true;
                InvalidReason = null;
            }
        }

        /// <summary>
        /// Nothing is written back here.
        /// </summary>
        protected override void SaveChangesInternal()
        {
        }
    }

    public interface IAddEditStringDialogViewModelHelper
    {
        string CleanStringValue(string value);
        void Validate(AddEditStringDialogViewModel addEditStringDialogViewModel);
        bool IsValid { get; }
        string InvalidReason { get; }
    }
}
