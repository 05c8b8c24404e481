/*
 * Code-behind for an OK/Cancel dialog over DefaultWebsiteViewModel. The constructor loads the XAML
 * and then has the base class set up the view model.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.DefaultWebsite
{
    /// <summary>
    /// Interaction logic for DefaultWebsiteControl.xaml
    /// </summary>
    public partial class DefaultWebsiteControl : MMCOkCancelDialog<DefaultWebsiteViewModel>
    {
        public DefaultWebsiteControl()
        {
            InitializeComponent();

            InitializeViewModel();
        }
    }
}
