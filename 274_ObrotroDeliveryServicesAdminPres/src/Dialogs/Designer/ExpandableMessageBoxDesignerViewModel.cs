/*
 * Design-time view model for the expandable message box, with sample captions, button labels, a
 * long info message with icon, and the sample content object.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.Designer;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.ExpandableMessageBox;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.Designer
{
    [Localizable(false)]
    class ExpandableMessageBoxDesignerViewModel : ExpandableMessageBoxViewModel
    {
        public ExpandableMessageBoxDesignerViewModel()
            : this(null)
        {
            // nothing
        }

        public ExpandableMessageBoxDesignerViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            WindowTitle = "Window Title";
            Title = "The title";
            Description = "The description";
            OkText = "Oui";
            CancelText = "Non";

            // Assigning Content makes the base view model build the fixed and expandable key/value
            // rows at once from the content's property-name lists.
            Content = new ExpandableMessageBoxContentDesignerViewModel();
            InfoMessageText = "This is an info message.  It has a lot of text in it, which should check whether it wraps correctly in the UI or not, and what happens to alignment with the icon.";
            InfoMessageIcon = Icon.Information;
        }
    }
}
