/*
 * Lets the user choose a .cer destination for the SAML signing certificate and records the chosen
 * path on the export view model. No file is written here.
 */
using System.Windows.Forms;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Models;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Properties;
using Obrotro.DeliveryServices.Admin.Presentation.Commands;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Actions
{
    public class ExportSAMLSigningCertCommand : CommandBase<ExportCertificateViewModel>
     {
         public ExportSAMLSigningCertCommand(ExportCertificateViewModel model) : base(model)
         {
         }

         public override bool CanExecute(object parameter)
         {
             return true;
         }

         public override void Execute(object parameter)
         {
             var saveFileDialog = new SaveFileDialog();
             saveFileDialog.AddExtension = true;
             saveFileDialog.DefaultExt = ".cer";
             // The filter pairs the localized description with the *.cer pattern. AddExtension
             // appends .cer when the user types a name without it.
             saveFileDialog.Filter = Resources.FilePickerSearchName + " | *.cer";
             saveFileDialog.ShowDialog();

             // The dialog result is not checked; only a non-empty FileName replaces the stored
             // signing path.
             if (!string.IsNullOrEmpty(saveFileDialog.FileName))
             {
                 ViewModel.SigningCertPath = saveFileDialog.FileName;
             }
         }
     }
}
