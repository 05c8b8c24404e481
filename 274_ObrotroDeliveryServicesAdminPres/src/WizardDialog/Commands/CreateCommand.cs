/*
 * Wizard "Create" button command. It is enabled once the current step has all its data. On
 * execution it re-validates the step and, if that fails, shows a warning with the step's reason.
 * Otherwise it raises OnExecuted through the base class. The step's CanCreate decides visibility,
 * and its CreateText can replace the default label.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.Commands
{
    using System.Windows;
    using ViewModels;

    public class CreateCommand : WizardNavigationCommandBase
    {
        protected IMessageBoxProvider MessageBoxProvider { get; set; }

        public CreateCommand(WizardDialogViewModel parent, IMessageBoxProvider messageBoxProvider)
            : base(parent)
        {
            MessageBoxProvider = messageBoxProvider;
            Text = Properties.Resources.WizardDialogControl_createButton_Create;
        }

        public override bool CanExecute(object parameter)
        {
            return CurrentViewModel != null && CurrentViewModel.HasAllData;
        }

        public override void Execute(object parameter)
        {
            // The flags are refreshed first so that IsValid and InvalidReason reflect the step's
            // current data rather than an earlier check.
            CurrentViewModel.UpdateIsValidFlags();
            if (!CurrentViewModel.IsValid)
            {
                // Execution stops here, so OnExecuted is not raised and the wizard stays on the
                // step.
                MessageBoxProvider.ShowWarning(CurrentViewModel.InvalidReason);
            }
            else
            {
                base.Execute(parameter);
            }
        }

        protected override void UpdateProperties()
        {
            Visibility = CurrentViewModel.CanCreate ? Visibility.Visible : Visibility.Collapsed;
            // A null or empty CreateText falls back to the resource label set in the constructor.
            Text = string.IsNullOrEmpty(CurrentViewModel.CreateText) ? Properties.Resources.WizardDialogControl_createButton_Create : CurrentViewModel.CreateText;
        }
    }
}
