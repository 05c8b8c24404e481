/*
 * Code-behind for the add or edit beacon dialog. It loads its XAML, writes a trace message, and
 * gives the dialog a new view model.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.AddBeacons
{
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
    using Obrotro.DeliveryServices.Admin.Stores.Properties;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;
    using System.Windows;
    using System.Windows.Controls;

    public partial class AddEditBeacon : MMCOkCancelDialog<AddEditBeaconViewModel>
    {
        public AddEditBeacon()
        {
            InitializeComponent();

            Logger.TraceInfo("Initializing Add Beacon");
                        
            // The view model starts with no beacon, an empty UrlList and no original address until
            // a caller sets them.
            this.ViewModel = new AddEditBeaconViewModel();
        }
    } 
}
