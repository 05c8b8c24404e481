using System.Windows;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;

namespace Obrotro.DeliveryServices.Admin.Presentation.PropertyPage.Commands
{
    /// <summary>
    /// Command to change between pages. This command is hidden and used when a child object forces a change in 
    /// the displayed property page. It is typically used when changing a property involves resetting the whole 
    /// page set, at which point we want to go back to the main page (default to first page). This can only be done 
    /// from the main thread.
    /// </summary>
    /// <remarks>
    /// Don't use this command from a child page, instead call MovePageRequest event to ask for a move.
    /// </remarks>
    public class ChangePageCommand : PropertyPageCommandBase
    {
        private readonly WizardPageBase page;

        /// <summary>
        /// Initializes a new instance of the ChangePageCommand class.
        /// </summary>
        /// <param name="parentDialog">The parent dialog.</param>
        /// <param name="page">The page to change to.</param>
        public ChangePageCommand(PropertyDialogViewModel parentDialog, WizardPageBase page)
            : base(parentDialog)
        {
            // Hidden with an empty caption so it never shows as a button; it is only run from
            // code.
            Visibility = Visibility.Collapsed; // hide
            Text = string.Empty;
            // The target page is fixed when the command is built, so each target page needs its
            // own instance.
            this.page = page;
        }

        /// <summary>
        /// Executes this command.
        /// </summary>
        /// <param name="parameter">Command parameter.</param>
        public override void Execute(object parameter)
        {
            // Goes directly through the dialog's MoveToPage; by the class remarks this runs only
            // from the main thread, and child pages should ask through MovePageRequest instead.
            PropertyDialogViewModel.MoveToPage(page);
        }
    }
}
