/*
 * Code-behind for the advertise-store wizard page. The view-model constructor first runs the
 * parameterless one, which builds the XAML, and then wires up the view model.
 */
using System.Windows;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.AdvertiseStore;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.AdvertiseStore
{
    public partial class ConfigureAdvertiseStorePage : WizardPageBase
    {
        public ConfigureAdvertiseStorePage() : base("ConfigureAdvertiseStorePageId")
        {
            InitializeComponent();
        }

        public ConfigureAdvertiseStorePage(ConfigureAdvertiseStoreViewModel viewModel) : this ()
        {
            // Lets SetStore marshal its work onto this page's UI thread.
            viewModel.Dispatcher = this.Dispatcher;
            this.DataContext = viewModel;
        }

    }
}
