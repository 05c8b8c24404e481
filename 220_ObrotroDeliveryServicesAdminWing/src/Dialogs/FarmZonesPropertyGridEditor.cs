/*
 * Supplies the property grid with an editor for a farm zone list. ResolveEditor creates a
 * FarmZonesPropertyGridEditorControl and binds its ZoneNames two-way to the property item's Value,
 * so a list chosen in the control flows back to the edited property.
 */
using System.Windows;
using System.Windows.Data;

using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

namespace Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs
{
    public class FarmZonesPropertyGridEditor : ITypeEditor
    {
        public virtual FrameworkElement ResolveEditor(Xceed.Wpf.Toolkit.PropertyGrid.PropertyItem propertyItem)
        {
            FarmZonesPropertyGridEditorControl gridControl = new FarmZonesPropertyGridEditorControl();
            Binding binding = new Binding("Value");

            binding.Source = propertyItem;
            binding.Mode = BindingMode.TwoWay;
            binding.NotifyOnSourceUpdated = true;

            BindingOperations.SetBinding(gridControl, FarmZonesPropertyGridEditorControl.ZoneNamesProperty, binding);

            return gridControl;
        }
    }
}
