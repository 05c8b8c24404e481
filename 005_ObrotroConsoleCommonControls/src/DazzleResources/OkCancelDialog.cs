using System.Windows.Controls;

namespace Obrotro.Console.CommonControls.DazzleResources
{
    /// <summary>
    /// The body of an OK/Cancel dialog: its content sits above the buttons the dialog's host
    /// supplies; its data context is the dialog's IOkCancelDialogViewModel.
    /// </summary>
    public class OkCancelDialog : ContentControl
    {
    }
}
