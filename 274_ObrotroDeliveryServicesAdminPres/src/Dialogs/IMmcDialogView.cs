using System.Windows.Forms;

namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs
{
    /// <summary>
    /// The WinForms form that hosts a dialog inside the console: what a dialog's view model needs
    /// to close it with a result.
    /// </summary>
    public interface IMmcDialogView
    {
        Form Window { get; }

        DialogResult DialogResult { get; set; }

        void Close();
    }
}
