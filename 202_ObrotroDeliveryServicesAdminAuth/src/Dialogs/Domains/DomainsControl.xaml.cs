/*
 * Code-behind for the domains list control; the constructor builds the markup-defined content,
 * then calls InitializeViewModel.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Controls;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Dialogs.Domains
{
    /// <summary>
    /// Interaction logic for DomainsFormControl.xaml
    /// </summary>
    public partial class DomainsControl
    {
        public DomainsControl()
        {
            InitializeComponent();
            
            InitializeViewModel();
        }
    }
}
