/*
 * Code-behind for the advanced farm settings dialog, whose constructor builds the XAML content
 * first and then calls InitializeViewModel.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

namespace Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs
{
    /// <summary>
    /// Interaction logic for AdvancedFarmSettingsDialog.xaml
    /// </summary>
    public partial class AdvancedFarmSettingsDialog
    {
        public AdvancedFarmSettingsDialog()
        {
            InitializeComponent();
            InitializeViewModel();
        }
    }
}
