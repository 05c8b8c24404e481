using System.Windows;
using System.Windows.Forms;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog
{
    /// <summary>
    /// The modal form a wizard is shown in: it closes with OK when the wizard finishes and with
    /// Cancel when it is cancelled.
    /// </summary>
    public class WizardDialogHost : MMCDialogFormBase
    {
        public WizardDialogHost()
        {
            WizardDialog = new WizardDialogControl();
            WpfWindow = new Window
                            {
                                Content = WizardDialog,
                                SizeToContent = SizeToContent.WidthAndHeight,
                                ShowInTaskbar = false,
                                ResizeMode = ResizeMode.NoResize,
                                WindowStartupLocation = WindowStartupLocation.CenterOwner
                            };
            WpfWindow.Closing += WizardDialog.ViewModel.OnWizardClosing;
            WizardDialog.ViewModel.Finish += (sender, e) => CloseWizard(DialogResult.OK);
            WizardDialog.ViewModel.Cancel += (sender, e) => CloseWizard(DialogResult.Cancel);
        }

        public WizardDialogControl WizardDialog { get; private set; }

        private void CloseWizard(DialogResult result)
        {
            DialogResult = result;
            WpfWindow.Close();
        }
    }
}
