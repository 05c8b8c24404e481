/*
 * Imports an identity provider signing certificate from a .cer file into the SAML settings list.
 * Execute asks for a file, reads its bytes with ReadFile and loads them into an X509Certificate2.
 * If no entry already has the same simple subject name, it adds a thumbprint/subject entry and
 * selects it. Duplicates and any failure are reported through a warning from a message box
 * provider resolved from the IoC container.
 */
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Models;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Properties;
using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Utils;
using System.IO;
using System.Linq;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Actions
{
    public class ImportCertCommand : CommandBase<SamlInfoViewModel>
    {
        public ImportCertCommand(SamlInfoViewModel viewModel) : base(viewModel)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            FileDialog fileDialog = new OpenFileDialog();
            fileDialog.DereferenceLinks = true;
            fileDialog.AddExtension = true;
            fileDialog.DefaultExt = ".cer";
            fileDialog.Filter = Resources.FilePickerSearchName + " | *.cer";

            var dialogResult = fileDialog.ShowDialog();
            if (dialogResult == DialogResult.OK)
            {
                if (!string.IsNullOrEmpty(fileDialog.FileName))
                {
                    try
                    {
                        var testCert = new X509Certificate2();
                        // Any exception from reading or importing the file, or from the later
                        // steps inside the try, is caught below and shown as the
                        // invalid-certificate warning.
                        testCert.Import(ReadFile(fileDialog.FileName));


                        // Duplicates are detected by simple subject name, not by thumbprint. A
                        // second certificate with the same subject but a different thumbprint is
                        // therefore rejected.
                        if (!ViewModel.Certs.Any(x => x.SubjectName.Equals(testCert.GetNameInfo(X509NameType.SimpleName, false))))
                        {
                            ViewModel.Certs.Add(new CertDataModel(testCert.Thumbprint, testCert.GetNameInfo(X509NameType.SimpleName, false)));
                            ViewModel.SelectedCert = ViewModel.Certs.Last();
                        }
                        else
                        {
                            var messageBoxProvider = IoC.Resolve<IMessageBoxProvider>();
                            messageBoxProvider.ShowWarning(Resources.DuplicateCertificateImportErrorMessage);
                        }
                        
                    }
                    catch
                    {
                        var messageBoxProvider = IoC.Resolve<IMessageBoxProvider>();
                        messageBoxProvider.ShowWarning(Resources.InvalidSslCertificateErrorMessage);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the file into a byte array sized from the stream length, using one Read call, and
        /// closes the stream before returning.
        /// </summary>
        internal static byte[] ReadFile(string fileName)
        {
            FileStream f = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            int size = (int)f.Length;
            byte[] data = new byte[size];
            f.Read(data, 0, size);
            f.Close();
            return data;
        }
    }
}
