namespace Obrotro.Console.CommonControls.DazzleResources
{
    /// <summary>
    /// The view model of an OK/Cancel dialog (the admin console's dialogs implement it through
    /// their DialogViewModelBase).
    /// </summary>
    public interface IOkCancelDialogViewModel
    {
    }
}
