/*
 * Code-behind for the OK/Cancel dialog that picks a store's X1 native endpoint site. Listing,
 * selecting and saving all live in ManageX1SiteDialogViewModel, which the generic dialog base
 * class ties to this window.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.Stores.Controllers;
using Obrotro.DeliveryServices.Admin.Stores.Utilities;
using Obrotro.DeliveryServices.Admin.Utils.Commands;

namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageX1Site   
{
    public partial class ManageX1SiteDialog : MMCOkCancelDialog<ManageX1SiteDialogViewModel>
    {
        public ManageX1SiteDialog()
        {
            InitializeComponent();
            // Called once the XAML elements exist, after InitializeComponent; the view model type
            // is fixed by the base class's generic argument.
            InitializeViewModel();
        }
       
    }    
}
