/*
 * Code-behind for the advanced web receiver settings page, which shows the view model's settings
 * in a property grid. Any grid edit that really changes a value marks the view model dirty. While
 * grid rows are prepared, the ShowPluginAssistantAfterLogin row is collapsed unless a named
 * feature toggle is enabled.
 */
using System.Windows;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using Xceed.Wpf.Toolkit.PropertyGrid;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.AdvancedSettings
{
    /// <summary>
    /// Interaction logic for AdvancedWebReceiverSettingsPage.xaml
    /// </summary>
    public partial class AdvancedWebReceiverSettingsPage : WizardPageBase
    {
        #region Properites

        private IFeatureToggleState FeatureStates { get; set; }

        #endregion

        #region Constructors

        public AdvancedWebReceiverSettingsPage()
            : base("WebReceiverAdvancedSettingsPage")
        {
            this.InitializeComponent();
            // Resolved in the parameterless constructor, which the view-model constructor also
            // chains to, so every instance has toggle state for OnPreparePropertyItem.
            this.FeatureStates = IoC.Resolve<IFeatureToggleState>();
        }

        public AdvancedWebReceiverSettingsPage(AdvancedWebReceiverSettingsViewModel viewModel)
            : this()
        {
            viewModel.Dispatcher = this.Dispatcher;
            this.DataContext = viewModel;
        }

        #endregion

        #region Event Handlers

        private void OnPropertyGridValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            var propertyItem = e.OriginalSource as PropertyItem;
            var propertyGrid = e.Source as PropertyGrid;
            var viewmodel = this.DataContext as AdvancedWebReceiverSettingsViewModel;

            // The event is ignored unless it came from a property item inside a property grid and
            // the page is bound to the expected view model.
            if (propertyItem == null || propertyGrid == null || viewmodel == null)
            {
                return;
            }

            // Equals(object, object) handles nulls and boxed values, so re-committing the same
            // value, such as an unchanged uint, does not mark the page dirty.
            if (Equals(e.NewValue, e.OldValue))
            {
                return;
            }

            // Flag there has been a change
            viewmodel.IsDirty = true;
        }

        private void OnPreparePropertyItem(object sender, PropertyItemEventArgs args)
        {
            var propertyItem = args.PropertyItem as PropertyItem;
            if (propertyItem == null)
            {
                return;
            }
            // The row is only hidden; the setting stays in the model and is still written back on
            // save with whatever value was loaded.
            if (propertyItem.PropertyDescriptor.Name == "ShowPluginAssistantAfterLogin")
            {
                if (!this.FeatureStates.IsEnabled("Obrotro.DeliveryServices.WebUI.ClientDetection.IfRequiredByApps"))
                {
                    propertyItem.Visibility = Visibility.Collapsed;
                }
            }
        }
        #endregion
    }
}
