namespace Obrotro.DeliveryServices.InstallControllerCustomAction
{
    /// <summary>
    /// Field 1 of an installer CommonData message: which part of the installer's dialogs it changes.
    /// </summary>
    public enum ControlAttributes
    {
        /// <summary>The Cancel button.</summary>
        bitCancel = 2
    }

    /// <summary>
    /// Field 2 of an installer CommonData message about the Cancel button.
    /// </summary>
    public enum ControlMode
    {
        /// <summary>Hides the button.</summary>
        Hide = 0
    }
}
