/*
 * Code-behind for the export-certificates dialog, whose view model type ExportCertificateViewModel
 * is fixed by the MMCOkCancelDialog base class.
 */
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Models;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Dialogs.ExportCertificates
{
    /// <summary>
    /// Interaction logic for ExportCertificatesDialog.xaml
    /// </summary>
    public partial class ExportCertificatesDialog : MMCOkCancelDialog<ExportCertificateViewModel>
    {
        public ExportCertificatesDialog()
        {
            InitializeComponent();
            // The base class's view model setup follows InitializeComponent, after the XAML
            // controls are built.
            InitializeViewModel();
        }
    }
}
