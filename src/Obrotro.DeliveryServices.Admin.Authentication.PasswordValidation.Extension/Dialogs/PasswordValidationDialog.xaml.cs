// The password validation dialog: a list of the validation methods, with the chosen one's description.
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

namespace Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.Extension.Dialogs
{
    public partial class PasswordValidationDialog : MMCOkCancelDialog<PasswordValidationViewModel>
    {
        public PasswordValidationDialog()
        {
            InitializeComponent();
            InitializeViewModel();
        }
    }
}
