// Stand-in for Xceed's WPF toolkit property grid: the custom editor contract and the property
// item (the edited property's value) an editor binds to.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Xceed.Wpf.Toolkit.PropertyGrid
{
    public class PropertyItem : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(object), typeof(PropertyItem), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public System.ComponentModel.PropertyDescriptor PropertyDescriptor { get; set; }

        public System.Type PropertyType
        {
            get { return PropertyDescriptor == null ? null : PropertyDescriptor.PropertyType; }
        }
    }
}

namespace Xceed.Wpf.Toolkit.PropertyGrid.Editors
{
    public interface ITypeEditor
    {
        FrameworkElement ResolveEditor(PropertyItem propertyItem);
    }

    /// <summary>A combo box editor: its items come from CreateItemsSource, its selection is the item's value.</summary>
    public class ComboBoxEditor : ITypeEditor
    {
        public FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {
            var comboBox = new ComboBox { ItemsSource = CreateItemsSource(propertyItem) };
            comboBox.SetBinding(Selector.SelectedItemProperty, new System.Windows.Data.Binding("Value") { Source = propertyItem, Mode = System.Windows.Data.BindingMode.TwoWay, Converter = CreateValueConverter() });
            return comboBox;
        }

        protected virtual System.Collections.IEnumerable CreateItemsSource(PropertyItem propertyItem)
        {
            return null;
        }

        protected virtual System.Windows.Data.IValueConverter CreateValueConverter()
        {
            return null;
        }
    }
}
