using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Stores.Controls.Gateways
{
    /// <summary>
    /// Interaction logic for GeneralSettingsControl.xaml
    /// </summary>
    public partial class GeneralSettingsControl : UserControl
    {
        /// <summary>
        /// Only loads the markup from GeneralSettingsControl.xaml.
        /// </summary>
        public GeneralSettingsControl()
        {
            InitializeComponent();
        }
    }
}
