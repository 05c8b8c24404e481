/*
 * Replaces the selected certificate entry with the values entered in the add/edit dialog, keeping
 * its position in the list. It can run only while a certificate is selected.
 */
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Dialogs.AddEditCert;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Models;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Properties;
using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using System.Windows.Forms;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Actions
{
    public class EditCertCommand : CommandBase<SamlInfoViewModel>
    {
        public EditCertCommand(SamlInfoViewModel viewModel) : base(viewModel)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return ViewModel.SelectedCert != null;
        }

        public override void Execute(object parameter)
        {
            using (var addEditCert = new MMCDialogHost<AddEditCertDialog, AddEditCertViewModel>())
            {
                addEditCert.ViewModel.Title = Resources.EditCertificateTitle;
                // True selects edit mode, where AddCertCommand passes false.
                addEditCert.ViewModel.Initialise(true, ViewModel);

                var addResult = addEditCert.ShowDialog();
                if (addResult == DialogResult.OK)
                {
                    // The entry is swapped by index rather than changed in place: it is removed
                    // and a new one is inserted at the same position. For example, [A, B, C] with
                    // B selected gives index 1 and becomes [A, B', C].
                    var oldObject = ViewModel.Certs.IndexOf(ViewModel.SelectedCert);
                    ViewModel.Certs.RemoveAt(oldObject);
                    ViewModel.Certs.Insert(oldObject, new CertDataModel(addEditCert.ViewModel.Thumbprint, addEditCert.ViewModel.SubjectName));

                    // The old object is no longer in the list, so the selection is reset to the
                    // new entry at the same index.
                    ViewModel.SelectedCert = ViewModel.Certs[oldObject];
                }
            }
        }
    }
}
