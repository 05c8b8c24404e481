/*
 * Code-behind for a WPF user control; the constructor only loads the control's XAML content
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Wing.Common.Controls
{
    /// <summary>
    /// Interaction logic for DeliveryControllersControl.xaml
    /// </summary>
    public partial class DeliveryControllersControl : UserControl
    {
        public DeliveryControllersControl()
        {
            InitializeComponent();
        }
    }
}
