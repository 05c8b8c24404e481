/*
 * Code-behind for the OK/Cancel dialog that shows FilterTypesDialogViewModel's three include
 * flags; it only loads its XAML and connects the view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.AdvancedSettings
{
    /// <summary>
    /// Interaction logic for FilterTypesDialog.xaml
    /// </summary>
    public partial class FilterTypesDialog : MMCOkCancelDialog<FilterTypesDialogViewModel>
    {
        public FilterTypesDialog()
        {
            InitializeComponent();
            this.InitializeViewModel();
        }

    }
}
