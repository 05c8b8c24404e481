/*
 * Wizard "Finish" button command. It is enabled when the current step has all its data, and it is
 * visible only on steps that report CanFinish.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.Commands
{
    using System.Windows;

    public class FinishCommand : WizardNavigationCommandBase
    {
        public FinishCommand(WizardDialogViewModel parent)
            : base(parent)
        {
            Text = Properties.Resources.WizardDialogControl_finishButton_Finish;
        }

        public override bool CanExecute(object parameter)
        {
            return CurrentViewModel != null && CurrentViewModel.HasAllData;
        }
        protected override void UpdateProperties()
        {
            // Visibility is refreshed only when CurrentViewModel changes, not when CanFinish
            // changes later.
            if (CurrentViewModel.CanFinish)
            {
                Visibility = Visibility.Visible;
            }
            else
            {
                Visibility = Visibility.Collapsed;
            }
        }
    }
}
