/*
 * Code-behind for a WPF user control; the constructor builds the XAML-defined visual tree and sets
 * no data context, so its bindings resolve against a data context it receives or inherits.
 */
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.Utils;
using Obrotro.DeliveryServices.Admin.Stores.Commands.DeliveryControllers;
using Obrotro.DeliveryServices.Admin.Stores.Model.UserFarmMapping;
using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Stores.Controls.UserFarmMapping
{
    /// <summary>
    /// Interaction logic for UserMappingsControl.xaml
    /// </summary>
    public partial class UserMappingsControl : UserControl
    {
        public UserMappingsControl()
        {
            // Loads the compiled XAML and wires up its named elements, so it must run before any
            // of those elements are used.
            InitializeComponent();
        }
    }
}
