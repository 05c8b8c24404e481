/*
 * Adds a certificate entry to the SAML settings view model through the add/edit certificate
 * dialog. The new entry is appended and selected only when the dialog returns OK.
 */
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Models;
using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Dialogs.AddEditCert;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Properties;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using System.Linq;
using System.Windows.Forms;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Actions
{
    public class AddCertCommand : CommandBase<SamlInfoViewModel>
    {
        public AddCertCommand(SamlInfoViewModel viewModel) : base(viewModel)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            using (var addEditCert = new MMCDialogHost<AddEditCertDialog, AddEditCertViewModel>())
            {
                addEditCert.ViewModel.Title = Resources.AddCertificateTitle;
                // The false flag selects add mode, where EditCertCommand passes true. The dialog's
                // view model also receives the owning SamlInfoViewModel.
                addEditCert.ViewModel.Initialise(false, ViewModel);

                var addResult = addEditCert.ShowDialog();
                if (addResult == DialogResult.OK)
                {
                    ViewModel.Certs.Add(addEditCert.ViewModel.CertData);
                    // Last() is the entry just appended, so the new certificate becomes the
                    // selection.
                    ViewModel.SelectedCert = ViewModel.Certs.Last();
                }
            }
        }
    }
}
