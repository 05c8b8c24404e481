using System.Windows;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig.PreImportReview
{
    /// <summary>
    /// Interaction logic for GatewayReviewControl.xaml
    /// </summary>
    public partial class GatewayReviewControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of GatewayReviewControl
        /// </summary>
        public GatewayReviewControl()
        {
            // This only loads the XAML. No view model is created here, so the displayed data comes
            // from the DataContext supplied by the host.
            InitializeComponent();
        }
    }
}
