/*
 * Code-behind for the SAML identity provider settings dialog, typed to SamlInfoViewModel through
 * the MMCOkCancelDialog base class.
 */
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Models;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Dialogs.SamlInfo
{
    /// <summary>
    /// Interaction logic for SamlInfoDialog.xaml
    /// </summary>
    public partial class SamlInfoDialog : MMCOkCancelDialog<SamlInfoViewModel>
    {
        public SamlInfoDialog()
        {
            InitializeComponent();

            // Runs after InitializeComponent, so the controls declared in XAML exist first.
            InitializeViewModel();
        }
    }
}
