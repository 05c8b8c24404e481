/*
 * Wizard "Cancel" button command. It is enabled when there is no current step or the step allows
 * cancelling.
 */
namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.Commands
{
    using Model.Wizard;
    using ViewModels;

    public class CancelCommand : WizardNavigationCommandBase
    {
        public CancelCommand(WizardDialogViewModel parent)
            : base(parent)
        {
            Text = Properties.Resources.WizardDialogControl_cancelButton_Cancel;
        }

        public override bool CanExecute(object parameter)
        {
            return CurrentViewModel == null || CurrentViewModel.CanCancel;
        }

        /// <summary>
        /// Left empty, so the button keeps its initial text and default visibility for every step.
        /// </summary>
        protected override void UpdateProperties()
        {
        }
    }
}
