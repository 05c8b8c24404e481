/*
 * Code-behind for the password options form; the constructor builds the markup-defined content,
 * then calls InitializeViewModel.
 */
namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Dialogs.PasswordOptions
{
    /// <summary>
    /// Interaction logic for PasswordOptionsFormControl.xaml
    /// </summary>
    public partial class PasswordOptionsFormControl
    {
        public PasswordOptionsFormControl()
        {
            InitializeComponent();
            InitializeViewModel();
        }
    }
}
