using System.Windows.Forms;

namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.ProgressMessageBox
{
    /// <summary>
    /// Adds an MMC Form around the <see cref="SimpleProgressMessageBox" /> WPF UI.
    /// </summary>
    public class MMCSimpleProgressMessageBoxDialog : MMCOkCancelDialog<SimpleProgressMessageBoxViewModel>
    {
    }
}
