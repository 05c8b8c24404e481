/*
 * Code-behind for the user subscriptions wizard page; it passes a fixed page id to the wizard base
 * and binds the page to its view model.
 */
using System.Windows;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Microsoft.Practices.Unity;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.UserSubscriptions
{
    public partial class ConfigureUserSubscriptionsPage : WizardPageBase
    {
        public ConfigureUserSubscriptionsPage()
            : base("ConfigureUserSubscriptionsPageId")
        {
            this.InitializeComponent();
        }

        public ConfigureUserSubscriptionsPage(ConfigureUserSubscriptionsViewModel viewModel)
            : this()
        {
            // Chaining to this() runs InitializeComponent first, and the view model gets the
            // page's dispatcher before it becomes the DataContext.
            viewModel.Dispatcher = this.Dispatcher;
            this.DataContext = viewModel;
        }
    }
}
