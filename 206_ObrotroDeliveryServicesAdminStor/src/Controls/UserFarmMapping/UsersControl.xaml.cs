/*
 * Code-behind for a WPF user control whose only work is loading its XAML layout in the
 * constructor.
 */
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Stores.Controls.UserFarmMapping
{
    /// <summary>
    /// Interaction logic for UsersControl.xaml
    /// </summary>
    public partial class UsersControl : UserControl
    {
        public UsersControl()
        {
            InitializeComponent();
        }
    }
}
