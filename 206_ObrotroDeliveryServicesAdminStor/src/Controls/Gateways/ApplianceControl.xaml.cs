/*
 * Code-behind for a WPF user control; its layout lives in the matching XAML, and this class adds
 * no logic of its own.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Stores.Controls.Gateways
{
    /// <summary>
    /// Interaction logic for ApplianceControl.xaml
    /// </summary>
    public partial class ApplianceControl : UserControl
    {
        public ApplianceControl()
        {
            InitializeComponent();
        }
    }
}
