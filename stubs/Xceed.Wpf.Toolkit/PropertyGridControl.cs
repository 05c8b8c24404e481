// Stand-in for Xceed's WPF toolkit property grid and colour picker (not served): the grid lists the
// selected object's browsable properties as property items and raises its two routed events.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit.PropertyGrid")]

namespace Xceed.Wpf.Toolkit
{
    public class ColorPicker : Control
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            "SelectedColor", typeof(Color?), typeof(ColorPicker), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public Color? SelectedColor
        {
            get { return (Color?)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }
    }
}

namespace Xceed.Wpf.Toolkit.PropertyGrid
{
    public delegate void PropertyValueChangedEventHandler(object sender, PropertyValueChangedEventArgs e);

    public delegate void PropertyItemEventHandler(object sender, PropertyItemEventArgs e);

    public class PropertyValueChangedEventArgs : RoutedEventArgs
    {
        public PropertyValueChangedEventArgs(RoutedEvent routedEvent, object source, object oldValue, object newValue)
            : base(routedEvent, source)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; private set; }

        public object NewValue { get; private set; }
    }

    public class PropertyItemEventArgs : RoutedEventArgs
    {
        public PropertyItemEventArgs(RoutedEvent routedEvent, object source, PropertyItem propertyItem, object item)
            : base(routedEvent, source)
        {
            PropertyItem = propertyItem;
            Item = item;
        }

        public PropertyItem PropertyItem { get; private set; }

        public object Item { get; private set; }
    }

    public class PropertyGrid : ItemsControl
    {
        public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register(
            "SelectedObject", typeof(object), typeof(PropertyGrid), new PropertyMetadata(null, OnSelectedObjectChanged));

        public static readonly RoutedEvent PropertyValueChangedEvent = EventManager.RegisterRoutedEvent(
            "PropertyValueChanged", RoutingStrategy.Bubble, typeof(PropertyValueChangedEventHandler), typeof(PropertyGrid));

        public static readonly RoutedEvent PreparePropertyItemEvent = EventManager.RegisterRoutedEvent(
            "PreparePropertyItem", RoutingStrategy.Bubble, typeof(PropertyItemEventHandler), typeof(PropertyGrid));

        public object SelectedObject
        {
            get { return GetValue(SelectedObjectProperty); }
            set { SetValue(SelectedObjectProperty, value); }
        }

        public event PropertyValueChangedEventHandler PropertyValueChanged
        {
            add { AddHandler(PropertyValueChangedEvent, value); }
            remove { RemoveHandler(PropertyValueChangedEvent, value); }
        }

        public event PropertyItemEventHandler PreparePropertyItem
        {
            add { AddHandler(PreparePropertyItemEvent, value); }
            remove { RemoveHandler(PreparePropertyItemEvent, value); }
        }

        private static void OnSelectedObjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (PropertyGrid)d;
            grid.Items.Clear();
            if (e.NewValue == null)
            {
                return;
            }
            foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(e.NewValue))
            {
                if (!descriptor.IsBrowsable)
                {
                    continue;
                }
                var item = new PropertyItem { PropertyDescriptor = descriptor, Value = descriptor.GetValue(e.NewValue) };
                var selected = e.NewValue;
                DependencyPropertyDescriptor.FromProperty(PropertyItem.ValueProperty, typeof(PropertyItem)).AddValueChanged(item, (s, a) => grid.OnItemValueChanged(item, selected));
                grid.Items.Add(item);
                grid.RaiseEvent(new PropertyItemEventArgs(PreparePropertyItemEvent, grid, item, selected));
            }
        }

        private void OnItemValueChanged(PropertyItem item, object selected)
        {
            var oldValue = item.PropertyDescriptor.GetValue(selected);
            if (!item.PropertyDescriptor.IsReadOnly)
            {
                item.PropertyDescriptor.SetValue(selected, item.Value);
            }
            // The item is the event's original source; the grid is its source.
            RaiseEvent(new PropertyValueChangedEventArgs(PropertyValueChangedEvent, item, oldValue, item.Value));
        }
    }
}
