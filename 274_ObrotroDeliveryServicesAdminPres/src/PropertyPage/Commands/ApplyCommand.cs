using Obrotro.DeliveryServices.Admin.Presentation.Properties;

namespace Obrotro.DeliveryServices.Admin.Presentation.PropertyPage.Commands
{
    /// <summary>
    /// Command to apply changes to the property pages.
    /// </summary>
    public class ApplyCommand : PropertyPageCommandBase
    {
        /// <summary>
        /// Initializes a new instance of the ApplyCommand class.
        /// </summary>
        /// <param name="parent">The parent dialog.</param>
        public ApplyCommand(PropertyDialogViewModel parent)
            : base(parent)
        {
            Text = Resources.CommonPropertyDialog_ApplyButtonText;
        }


        /// <summary>
        /// Determines if this command can execute.
        /// </summary>
        /// <param name="parameter">Command parameter.</param>
        /// <returns>True if it can execute, false otherwise.</returns>
        public override bool CanExecute(object parameter)
        {
            // Apply is enabled only when the dialog exists, is not busy and has unsaved changes; a
            // null dialog disables it instead of throwing.
            return PropertyDialogViewModel != null && !PropertyDialogViewModel.IsBusy && PropertyDialogViewModel.IsDirty;
        }
    }
}
