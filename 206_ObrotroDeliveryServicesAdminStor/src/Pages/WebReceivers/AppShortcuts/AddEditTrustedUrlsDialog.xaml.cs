/*
 * Code-behind for the OK/Cancel dialog that edits one trusted URL; the constructor builds the XAML
 * content first and then calls the base class's InitializeViewModel.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.AppShortcuts
{
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

    // ReSharper disable InconsistentNaming
    public partial class AddEditTrustedUrlsDialog : MMCOkCancelDialog<AddEditTrustedUrlsViewModel>
    // ReSharper restore InconsistentNaming
    {
        public AddEditTrustedUrlsDialog()
        {
            this.InitializeComponent();
            this.InitializeViewModel();
        }
    }
}
