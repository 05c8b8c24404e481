/*
 * Builds the ManageBeacons dialog as an OK/Cancel console dialog over a ManageBeaconViewModel: the
 * constructor logs, loads the XAML layout and then attaches the view model.
 */
#region Using Directives

using System.Windows.Automation;

using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

using Microsoft.ManagementConsole;

#endregion

namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageBeacons
{
    /// <summary>
    ///     Provides the binding for ManageBeacons
    /// </summary>
    public partial class ManageBeacons : MMCOkCancelDialog<ManageBeaconViewModel>
    {
        /// <summary>
        ///     Constructor
        /// </summary>
        public ManageBeacons()
        {
            Logger.TraceInfo("Initializing ManageBeacons XAML");

            InitializeComponent();
            // Called after InitializeComponent, so the markup-defined elements already exist when
            // the view model is set up.
            InitializeViewModel();
        }
    }
}
