/*
 * Code-behind for a WPF OK/Cancel dialog bound to ConfigureDelegatedAuthenticationViewModel. The
 * constructor loads the XAML controls first and only then runs the base class's view-model setup.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Dialogs.ConfigureDelegatedAuthentication
{
    /// <summary>
    /// Interaction logic for ConfigureDelegatedAuthenticationDialog.xaml
    /// </summary>
    public partial class ConfigureDelegatedAuthenticationDialog : MMCOkCancelDialog<ConfigureDelegatedAuthenticationViewModel>
    {
        public ConfigureDelegatedAuthenticationDialog()
        {
            InitializeComponent();
            InitializeViewModel();
        }
    }
}
