/*
 * Wizard "Back" button command. It is enabled only when the current step allows going back, and it
 * is shown only when that step asks for a Back button.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.Commands
{
    using System.Windows;

    public class BackCommand : WizardNavigationCommandBase
    {
        public BackCommand(WizardDialogViewModel parent)
            : base(parent)
        {
            Text = Properties.Resources.WizardDialogControl_backButton_Back;
        }

        public override bool CanExecute(object parameter)
        {
            return CurrentViewModel != null && CurrentViewModel.CanGoBack;
        }

        protected override void UpdateProperties()
        {
            // This runs only when CurrentViewModel is assigned, so later changes to ShowBack do
            // not update visibility.
            Visibility = CurrentViewModel.ShowBack ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
