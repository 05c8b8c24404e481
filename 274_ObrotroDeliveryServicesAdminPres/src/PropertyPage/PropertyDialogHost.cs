namespace Obrotro.DeliveryServices.Admin.Presentation.PropertyPage
{
    using System.Windows;
    using System.Windows.Forms;

    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

    /// <summary>
    /// The modal form a property dialog is shown in: it closes with OK after OK has saved the
    /// pages, and with Cancel on Cancel.
    /// </summary>
    public class PropertyDialogHost : MMCDialogFormBase
    {
        public PropertyDialogHost()
        {
            PropertyDialog = new PropertyDialog();
            WpfWindow = new Window
                            {
                                Content = PropertyDialog,
                                SizeToContent = SizeToContent.WidthAndHeight,
                                ShowInTaskbar = false,
                                ResizeMode = ResizeMode.NoResize,
                                WindowStartupLocation = WindowStartupLocation.CenterOwner
                            };
            WpfWindow.Closing += PropertyDialog.ViewModel.OnPropertyPageClosing;
            PropertyDialog.ViewModel.OK += (sender, e) => CloseDialog(DialogResult.OK);
            PropertyDialog.ViewModel.Cancel += (sender, e) => CloseDialog(DialogResult.Cancel);
        }

        public PropertyDialog PropertyDialog { get; private set; }

        private void CloseDialog(DialogResult result)
        {
            DialogResult = result;
            WpfWindow.Close();
        }
    }
}
