using Obrotro.DeliveryServices.Admin.Presentation.Properties;

namespace Obrotro.DeliveryServices.Admin.Presentation.PropertyPage.Commands
{
    /// <summary>
    /// Command for the OK button on a property page.
    /// </summary>
    public class OkCommand : PropertyPageCommandBase
    {
        /// <summary>
        /// Initializes a new instance of the OkCommand class.
        /// </summary>
        /// <param name="parent">The parent of this command.</param>
        public OkCommand(PropertyDialogViewModel parent)
            : base(parent)
        {
            // Only the caption is set; what OK does and when it is enabled come from
            // PropertyPageCommandBase.
            Text = Resources.CommonPropertyDialog_OKButtonText;
        }
    }
}
