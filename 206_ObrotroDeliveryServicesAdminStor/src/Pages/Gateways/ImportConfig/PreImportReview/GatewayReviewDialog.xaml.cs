/*
 * Code-behind for an OK/Cancel dialog typed to GatewayReviewDialogViewModel. The constructor loads
 * the XAML and then sets up the dialog's view model through the base class.
 */
using System.Windows;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig.PreImportReview
{
    /// <summary>
    /// Interaction logic for GatewayReviewDialog.xaml
    /// </summary>
    public partial class GatewayReviewDialog : MMCOkCancelDialog<GatewayReviewDialogViewModel>
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public GatewayReviewDialog()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the XAML-defined elements already exist when the
            // base class sets up the view model.
            this.InitializeViewModel();
        }
    }
}
