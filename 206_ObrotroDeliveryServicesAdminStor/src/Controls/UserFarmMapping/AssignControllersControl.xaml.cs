/*
 * Code-behind for a XAML control; the constructor only loads the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Stores.Controls.UserFarmMapping
{
    public partial class AssignControllersControl
    {
        public AssignControllersControl()
        {
            InitializeComponent();
        }
    }
}
