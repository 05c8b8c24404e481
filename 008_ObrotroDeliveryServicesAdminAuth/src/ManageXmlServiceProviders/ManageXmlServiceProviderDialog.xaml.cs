// The XML service providers dialog (its view was not delivered): the delivery controllers list of
// ManageXmlServiceProviderDialogViewModel, in its plainest form.
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

namespace Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.XmlService.ManageXmlServiceProviders
{
    public partial class ManageXmlServiceProviderDialog : MMCOkCancelDialog<ManageXmlServiceProviderDialogViewModel>
    {
        public ManageXmlServiceProviderDialog()
        {
            InitializeComponent();
            InitializeViewModel();
        }
    }
}
