using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    /// <summary>
    /// A list of radio buttons, one for each item of ItemsSource; checking one makes its item the
    /// SelectedItem, and setting SelectedItem checks its button.
    /// </summary>
    public class RadioButtonList : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(RadioButtonList), new PropertyMetadata(null, OnItemsSourceChanged));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(RadioButtonList), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged));

        static RadioButtonList()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadioButtonList), new FrameworkPropertyMetadata(typeof(RadioButtonList)));
        }

        public RadioButtonList()
        {
            WrappedItems = new ObservableCollection<WrappedRadioButtonListItem>();
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>
        /// The radio buttons' items, in the order of ItemsSource.
        /// </summary>
        public ObservableCollection<WrappedRadioButtonListItem> WrappedItems { get; private set; }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var list = (RadioButtonList)d;
            list.WrappedItems.Clear();
            if (e.NewValue != null)
            {
                foreach (object item in (IEnumerable)e.NewValue)
                {
                    list.WrappedItems.Add(new WrappedRadioButtonListItem(list, item));
                }
            }

            list.CheckSelectedItem();
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RadioButtonList)d).CheckSelectedItem();
        }

        private void CheckSelectedItem()
        {
            foreach (WrappedRadioButtonListItem item in WrappedItems)
            {
                item.IsChecked = Equals(item.OriginalItem, SelectedItem);
            }
        }
    }
}
