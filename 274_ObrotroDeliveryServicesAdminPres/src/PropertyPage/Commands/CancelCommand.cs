using Obrotro.DeliveryServices.Admin.Presentation.Properties;

namespace Obrotro.DeliveryServices.Admin.Presentation.PropertyPage.Commands
{
    /// <summary>
    /// Command to cancel the property page.
    /// </summary>
    public class CancelCommand : PropertyPageCommandBase
    {
        /// <summary>
        /// Initializes a new instance of the CancelCommand class.
        /// </summary>
        /// <param name="parent">The parent dialog.</param>
        public CancelCommand(PropertyDialogViewModel parent)
            : base(parent)
        {
            // Only the caption is set; the cancel action and its enabled state come from
            // PropertyPageCommandBase.
            Text = Resources.CommonPropertyDialog_CancelButtonText;
        }
    }
}
