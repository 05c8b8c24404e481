/*
 * Design-time view model for the custom message box, filled with a sample title, message and info
 * icon, with its strings marked as not localizable.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.Designer
{
    [Localizable(false)]
    class CustomMessageBoxDesignerViewModel : CustomMessageBoxViewModel
    {
        /// <summary>
        /// Chains to the provider constructor with a null provider.
        /// </summary>
        public CustomMessageBoxDesignerViewModel()
            : this(null)
        {
            // nothing
        }

        public CustomMessageBoxDesignerViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            Title = "This is the title";
            Message = "This is the message.";
            Icon = CustomMessageBoxIcon.Info;
        }
    }
}
