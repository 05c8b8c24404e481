/*
 * Code-behind for the add/edit certificate dialog, typed to AddEditCertViewModel through the
 * MMCOkCancelDialog base class.
 */
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Models;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Dialogs.AddEditCert
{
    /// <summary>
    /// Interaction logic for AddEditCertDialog.xaml
    /// </summary>
    internal partial class AddEditCertDialog : MMCOkCancelDialog<AddEditCertViewModel>
    {
        public AddEditCertDialog()
        {
            InitializeComponent();

            // Runs after InitializeComponent, once the controls declared in XAML exist.
            InitializeViewModel();
        }
    }
}
