/*
 * Wizard page that hosts the advanced store settings grid. It hands its Dispatcher to the view
 * model and marks that view model dirty when a grid value actually changes.
 */
using System.Windows;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Xceed.Wpf.Toolkit.PropertyGrid;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.AdvancedSettings
{
	public partial class AdvancedStoreSettingsPage : WizardPageBase
	{
		public AdvancedStoreSettingsPage() : base("ConfigureStoreAdvancedSettingsPageId")
		{
			InitializeComponent();
		}

		public AdvancedStoreSettingsPage(AdvancedStoreSettingsViewModel viewModel) : this()
		{
			viewModel.Dispatcher = Dispatcher;
			DataContext = viewModel;
		}
		private void OnPropertyGridValueChanged(object sender, PropertyValueChangedEventArgs e)
		{
			var item = e.OriginalSource as PropertyItem;
			var sourceGrid = e.Source as PropertyGrid;
			var viewModel = (DataContext as AdvancedStoreSettingsViewModel);
			// Events from other sources, a missing view model, or an edit that leaves the value
			// equal to the old one all leave IsDirty untouched.
			if (item == null || sourceGrid == null || viewModel == null || Equals(e.NewValue, e.OldValue))
			{
				return;
			}

			viewModel.IsDirty = true;
		}
	}
}
