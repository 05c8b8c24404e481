namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox
{
    /// <summary>
    /// The buttons a message box shows.
    /// </summary>
    public enum CustomMessageBoxButton
    {
        OK,
        OKCancel,
        YesNo,
        DisableCancel,
        Ok = OK
    }

    /// <summary>
    /// The icon a message box shows beside its message.
    /// </summary>
    public enum CustomMessageBoxIcon
    {
        None,
        Info,
        Warning,
        Error,
        Information = Info
    }

    /// <summary>
    /// The button a message box was closed with: OK for OK, Yes or Disable; Cancel for Cancel or No.
    /// </summary>
    public enum CustomMessageBoxResult
    {
        None,
        OK,
        Cancel
    }
}
