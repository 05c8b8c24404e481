using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Stores.Controls.Gateways
{
    /// <summary>
    /// Interaction logic for SilentAuthenticationControl.xaml
    /// </summary>
    public partial class SilentAuthenticationControl : UserControl
    {
        /// <summary>
        /// Only loads the markup from SilentAuthenticationControl.xaml.
        /// </summary>
        public SilentAuthenticationControl()
        {
            InitializeComponent();
        }
    }
}
