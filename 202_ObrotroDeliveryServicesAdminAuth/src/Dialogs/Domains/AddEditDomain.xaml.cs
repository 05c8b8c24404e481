/*
 * Code-behind for the domain add/edit dialog; its constructor builds the markup-defined content
 * first, then calls InitializeViewModel.
 */
namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Dialogs.Domains
{
    /// <summary>
    /// Interaction logic for AddEditDomain.xaml
    /// </summary>
    public partial class AddEditDomain
    {
        public AddEditDomain()
        {
            InitializeComponent();
            InitializeViewModel();
        }
    }
}
