/*
 * Hosts the wizard page for HTML5 configuration. The parameterless constructor builds the visual
 * tree, and the view-model constructor then binds its view model as the data context.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ConfigureHTML5
{
    using System.Windows;

    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
    using Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ConfigureHTML5;

    /// <remarks>
    /// This is the page of the Configure HTML5 deployment dialog
    /// </remarks>
    public partial class ConfigureHTML5Page : WizardPageBase
    {
        public ConfigureHTML5Page() : base("WebReceiverDeployObrotroReceiverPage")
        {
            InitializeComponent();
        }

        public ConfigureHTML5Page(ConfigureHTML5ViewModel viewModel)
            : this()
        {
            // The view model receives this page's Dispatcher before it becomes the DataContext, so
            // the dispatcher is already in place as soon as bindings start reading from the view
            // model.
            viewModel.Dispatcher = Dispatcher;
            DataContext = viewModel;
        }
    }
}
