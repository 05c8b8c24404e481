using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Stores.Controls.Gateways
{
    /// <summary>
    /// Interaction logic for SecureTicketAuthorityControl.xaml
    /// </summary>
    public partial class SecureTicketAuthorityControl : UserControl
    {
        /// <summary>
        /// Only loads the markup from SecureTicketAuthorityControl.xaml.
        /// </summary>
        public SecureTicketAuthorityControl()
        {
            InitializeComponent();
        }
    }
}
