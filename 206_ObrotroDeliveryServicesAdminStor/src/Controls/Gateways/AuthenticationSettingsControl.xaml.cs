/*
 * Code-behind for a WPF user control; the constructor only loads the XAML layout and sets no data
 * context itself.
 */
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Stores.Controls.Gateways
{
    /// <summary>
    /// Interaction logic for AuthenticationSettingsControl.xaml
    /// </summary>
    public partial class AuthenticationSettingsControl : UserControl
    {
        public AuthenticationSettingsControl()
        {
            InitializeComponent();
        }
    }
}
