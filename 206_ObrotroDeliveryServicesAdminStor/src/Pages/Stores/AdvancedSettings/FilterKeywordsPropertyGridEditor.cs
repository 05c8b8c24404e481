/*
 * Supplies the property grid with a button editor for filter keyword properties. The button is
 * bound two-way to the grid item's Value, so text confirmed in the dialog flows back into the
 * edited object.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Xceed.Wpf.Toolkit.PropertyGrid;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.AdvancedSettings
{
    public class FilterKeywordsPropertyGridEditor : ITypeEditor
    {
        public virtual FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {
            // The property item is handed to the control so it can choose the dialog's title and
            // description from the property's name.
            var newGridEditor = new FilterKeywordsPropertyGridEditorControl(propertyItem);
            var binding = new Binding("Value")
            {
                Source = propertyItem,
                Mode = BindingMode.TwoWay,
                NotifyOnSourceUpdated = true
            };
            BindingOperations.SetBinding(newGridEditor, FilterKeywordsPropertyGridEditorControl.FilterKeywordsProperty, binding);
            return newGridEditor;
        }
    }
}
