/*
 * Code-behind for the controller chooser XAML control; the constructor only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Stores.Controls.UserFarmMapping
{
    using Obrotro.DeliveryServices.Admin.Stores.Dialogs.UserMappings;

    public partial class ControllerChooserControl
    {
        public ControllerChooserControl()
        {
            InitializeComponent();
        }
    }
}
