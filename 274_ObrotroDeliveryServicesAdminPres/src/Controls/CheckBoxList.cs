/*
 * A templated control that wraps a ListBox part and mirrors its selection outward. OnApplyTemplate
 * moves the SelectionChanged handler from any earlier part to the new one. Each selection change
 * then copies the ListBox's SelectedItem and SelectedItems onto this control's dependency
 * properties and raises PropertyChanged for both names. The items, the checkbox template and the
 * label are only stored here for the style to read.
 */
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    public class CheckBoxList : Control, INotifyPropertyChanged
    {
        private ListBox listBox;
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(CheckBoxList), new UIPropertyMetadata(null));
        /// <summary>
        /// SelectedItem binds one-way by default, while SelectedItems binds two-way, so without an
        /// explicit Mode only the list of selected items flows back to a binding source.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(CheckBoxList), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register("SelectedItems", typeof(IList), typeof(CheckBoxList), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty CheckBoxContentTemplateProperty = DependencyProperty.Register("CheckBoxContentTemplate", typeof(DataTemplate), typeof(CheckBoxList), new UIPropertyMetadata(null));
        public static readonly DependencyProperty CheckBoxLabelProperty = DependencyProperty.Register("CheckBoxLabel", typeof(string), typeof(CheckBoxList), new UIPropertyMetadata(null));

        static CheckBoxList()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CheckBoxList), new FrameworkPropertyMetadata(typeof(CheckBoxList)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Unhooking first keeps a replaced part from still driving this control, and stops a
            // reapplied template from adding a second handler to the same ListBox.
            if (this.listBox != null)
            {
                listBox.SelectionChanged -= OnListBoxSelectionChanged;
            }

            // If the template has no PART_ListBox, or that part is not a ListBox, this stays null
            // and selection is never mirrored.
            this.listBox = (this.Template.FindName("PART_ListBox", this)) as ListBox;

            if (this.listBox != null)
            {
                listBox.SelectionChanged += OnListBoxSelectionChanged;
            }
        }

        private void OnListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.SelectedItem = this.listBox.SelectedItem;
            this.SelectedItems = this.listBox.SelectedItems;

            // Both notifications are raised on every selection change, even when the values did
            // not change, in addition to the dependency property change notifications.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs("SelectedItem"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("SelectedItems"));
            }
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

        public IList SelectedItems
        {
            get { return (IList)GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        public DataTemplate CheckBoxContentTemplate
        {
            get { return (DataTemplate)GetValue(CheckBoxContentTemplateProperty); }
            set { SetValue(CheckBoxContentTemplateProperty, value); }
        }

        public string CheckBoxLabel
        {
            get { return (string)GetValue(CheckBoxLabelProperty); }
            set { SetValue(CheckBoxLabelProperty, value); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
