/*
 * Code-behind for a WPF user control whose constructor only loads the content declared in its XAML
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Wing.Common.Controls
{
    /// <summary>
    /// Interaction logic for ConfigureAppControllerControl.xaml
    /// </summary>
    public partial class ConfigureAppControllerControl : UserControl
    {
        public ConfigureAppControllerControl()
        {
            InitializeComponent();
        }
    }
}
