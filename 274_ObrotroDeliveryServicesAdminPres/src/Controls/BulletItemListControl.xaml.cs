/*
 * Code-behind for the XAML user control; the constructor only loads the markup through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    /// <summary>
    /// Interaction logic for BulletItemListControl.xaml
    /// </summary>
    public partial class BulletItemListControl : UserControl
    {
        public BulletItemListControl()
        {
            InitializeComponent();
        }
    }
}
