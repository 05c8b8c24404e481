namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CheckBoxListMessageBox
{
    /// <summary>
    /// Wraps the check box list message box inside a mmc control window.
    /// </summary>
    public class MMCCheckBoxListMessageBoxDialog : MMCOkCancelDialog<CheckBoxListMessageBoxViewModel>
    {
    }
}
