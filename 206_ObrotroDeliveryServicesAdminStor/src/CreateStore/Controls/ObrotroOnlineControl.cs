/*
 * Code-behind for a WPF user control whose content comes entirely from its XAML, which
 * InitializeComponent loads in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore.Controls
{
    /// <summary>
    /// Interaction logic for ObrotroOnlineControl.xaml
    /// </summary>
    public partial class ObrotroOnlineControl : UserControl
    {
        public ObrotroOnlineControl()
        {
            InitializeComponent();
        }
    }
}
