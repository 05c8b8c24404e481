namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    /// <summary>
    /// The status icons the console's dialogs, messages and pages show beside their text.
    /// </summary>
    public enum Icon
    {
        None,
        Information,
        Warning,
        Error,
        Success,
        Ok,
        Validation_Error
    }
}
