/*
 * Code-behind for an OK/Cancel dialog whose data and behaviour come from
 * ManageDeliveryControllersDialogViewModel through the generic dialog base class.
 */
using System.Windows;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageBeacons;

namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageDeliveryControllers
{
    public partial class ManageDeliveryControllersDialog : MMCOkCancelDialog<ManageDeliveryControllersDialogViewModel>
    {
        public ManageDeliveryControllersDialog()
        {
            InitializeComponent();
            InitializeViewModel();
        }
    }
}
