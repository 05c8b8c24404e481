/*
 * Gives the property grid a button editor for the filter type property. Its FilterTypes property
 * is bound two-way to the grid item's Value, so the dialog result is written back to the edited
 * object.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Xceed.Wpf.Toolkit.PropertyGrid;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;
namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.AdvancedSettings
{
    public class FilterTypesPropertyGridEditor : ITypeEditor
    {
        public virtual FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {
            // Unlike the keywords editor, this control takes no property item, since its dialog
            // has no property-specific title or description.
            var newGridEditor = new FilterTypesPropertyGridEditorControl();
            var binding = new Binding("Value")
            {
                Source = propertyItem,
                Mode = BindingMode.TwoWay,
                NotifyOnSourceUpdated = true
            };
            BindingOperations.SetBinding(newGridEditor, FilterTypesPropertyGridEditorControl.FilterTypesProperty, binding);
            return newGridEditor;
        }
    }
}
