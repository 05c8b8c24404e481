/*
 * Code-behind for the import-and-select dialog. After building its XAML components and view model,
 * it hands the view model the dialog's dispatcher, which the view model uses to set the import
 * path and read the file on the UI thread.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig.VServerDisplay
{
    /// <summary>
    /// This class defines an interaction logic for ImportAndSelectVserverDialog.xaml
    /// </summary>
    public partial class ImportAndSelectVServerDialog : MMCOkCancelDialog<ImportAndSelectVServerViewModel>
    {
        public ImportAndSelectVServerDialog() 
        {
            this.InitializeComponent();
            this.InitializeViewModel();
            this.ViewModel.Dispatcher = this.Dispatcher;
        }
    }
}
