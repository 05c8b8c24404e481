/*
 * Wizard "Next" button command. It is enabled once the step has all its data. It validates the
 * step before letting the base class raise OnExecuted. It is shown only on steps that offer
 * neither Finish nor Create, so it gives way to those buttons. Its label can be overridden by the
 * step's NextText.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.Commands
{
    using System.Windows;
    using ViewModels;

    public class NextCommand : WizardNavigationCommandBase
    {
        protected IMessageBoxProvider MessageBoxProvider { get; set; }

        public NextCommand(WizardDialogViewModel parent, IMessageBoxProvider messageBoxProvider)
            : base(parent)
        {
            MessageBoxProvider = messageBoxProvider;
            Text = Properties.Resources.WizardDialogControl_nextButton_Next;
        }

        public override bool CanExecute(object parameter)
        {
            return CurrentViewModel != null && CurrentViewModel.HasAllData;
        }

        public override void Execute(object parameter)
        {
            // Validation is redone on every click, so the outcome depends on the step's data at
            // that moment.
            CurrentViewModel.UpdateIsValidFlags();
            if (!CurrentViewModel.IsValid)
            {
                // An invalid step with an empty reason blocks silently: no message is shown and
                // OnExecuted is not raised.
                if (!string.IsNullOrEmpty(CurrentViewModel.InvalidReason))
                {
                    MessageBoxProvider.ShowWarning( CurrentViewModel.InvalidReason );
                }
            }
            else
            {
                base.Execute(parameter);
            }
        }

        protected override void UpdateProperties()
        {
            // Next is visible only when neither Finish nor Create applies to the step.
            if (!CurrentViewModel.CanFinish && !CurrentViewModel.CanCreate)
            {
                Visibility = Visibility.Visible;
            }
            else
            {
                Visibility = Visibility.Collapsed;
            }

            Text = string.IsNullOrEmpty(CurrentViewModel.NextText) ? Properties.Resources.WizardDialogControl_nextButton_Next : CurrentViewModel.NextText;
        }
    }
}
