/*
 * Holds, on dependency properties, everything a list-with-toolbar template needs: the items, the
 * two-way selected item, the item and view templates, and a command slot for add, edit, remove,
 * move up and move down, with a caption and a visibility for the first three. The class runs no
 * command itself. It only stores what the host sets or binds, and the style found through the
 * overridden default style key reads those values. OnApplyTemplate picks up the list part again
 * each time a template is applied.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obrotro.Console.CommonControls.ListControls;
using Obrotro.DeliveryServices.Admin.Presentation.Properties;

namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    /// <summary>
    /// These attributes only document the parts a template should name, and nothing checks them at
    /// run time. Of the six, only PART_ListView is looked up in code, and the move buttons are
    /// declared as UpArrow and DownArrow rather than plain Button.
    /// </summary>
    [TemplatePart(Name = "PART_ListView", Type = typeof(ObrotroListView))]
    [TemplatePart(Name = "PART_AddButton", Type = typeof(Button))]
    [TemplatePart(Name = "PART_EditButton", Type = typeof(Button))]
    [TemplatePart(Name = "PART_RemoveButton", Type = typeof(Button))]
    [TemplatePart(Name = "PART_MoveUpButton", Type = typeof(UpArrow))]
    [TemplatePart(Name = "PART_MoveDownButton", Type = typeof(DownArrow))]
    public class AddEditRemoveListView : Control
    {
        /// <summary>
        /// This is null until the template is applied. It stays null if the template has no
        /// PART_ListView or that part is not a ObrotroListView.
        /// </summary>
        private ObrotroListView listView;
        /// <summary>
        /// Each registered name must equal the name of its CLR wrapper further down, because XAML
        /// attributes and bindings resolve the property by that string.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(AddEditRemoveListView), new UIPropertyMetadata(null));
        /// <summary>
        /// Unlike the other properties, SelectedItem binds two-way by default, so a binding written
        /// without a Mode sends the selection back to its source.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(AddEditRemoveListView), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty ListItemContentTemplateProperty = DependencyProperty.Register("ListItemContentTemplate", typeof(DataTemplate), typeof(AddEditRemoveListView), new UIPropertyMetadata(null));
        /// <summary>
        /// Although named a template, this holds a ViewBase such as a GridView, the view object
        /// through which a ListView lays out its items.
        /// </summary>
        public static readonly DependencyProperty ListViewTemplateProperty = DependencyProperty.Register("ListViewTemplate", typeof(ViewBase), typeof(AddEditRemoveListView), new UIPropertyMetadata(null));

        /// <summary>
        /// The command slots default to null, and a Button whose Command is null stays enabled but
        /// runs nothing when clicked.
        /// </summary>
        public static readonly DependencyProperty AddCommandProperty = DependencyProperty.Register("AddCommand", typeof(ICommand), typeof(AddEditRemoveListView), new PropertyMetadata(null));
        /// <summary>
        /// Default captions come from resource strings read once, when the static fields
        /// initialise, so a later culture change alters only explicitly set captions, not these
        /// defaults.
        /// </summary>
        public static readonly DependencyProperty AddCommandTextProperty = DependencyProperty.Register("AddCommandText", typeof(string), typeof(AddEditRemoveListView), new PropertyMetadata(Properties.Resources.AddEditRemoveList_Add));
        /// <summary>
        /// Buttons start Visible; Collapsed removes a button from layout, while Hidden keeps its
        /// space.
        /// </summary>
        public static readonly DependencyProperty AddButtonVisibilityProperty = DependencyProperty.Register("AddButtonVisibility", typeof(Visibility), typeof(AddEditRemoveListView), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty EditCommandProperty = DependencyProperty.Register("EditCommand", typeof(ICommand), typeof(AddEditRemoveListView), new PropertyMetadata(null));
        public static readonly DependencyProperty EditCommandTextProperty = DependencyProperty.Register("EditCommandText", typeof(string), typeof(AddEditRemoveListView), new PropertyMetadata(Properties.Resources.AddEditRemoveList_Edit));
        public static readonly DependencyProperty EditButtonVisibilityProperty = DependencyProperty.Register("EditButtonVisibility", typeof(Visibility), typeof(AddEditRemoveListView), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty RemoveCommandProperty = DependencyProperty.Register("RemoveCommand", typeof(ICommand), typeof(AddEditRemoveListView), new PropertyMetadata(null));
        public static readonly DependencyProperty RemoveCommandTextProperty = DependencyProperty.Register("RemoveCommandText", typeof(string), typeof(AddEditRemoveListView), new PropertyMetadata(Properties.Resources.AddEditRemoveList_Remove));
        public static readonly DependencyProperty RemoveButtonVisibilityProperty = DependencyProperty.Register("RemoveButtonVisibility", typeof(Visibility), typeof(AddEditRemoveListView), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty MoveUpCommandProperty = DependencyProperty.Register("MoveUpCommand", typeof(ICommand), typeof(AddEditRemoveListView), new PropertyMetadata(null));
        public static readonly DependencyProperty MoveDownCommandProperty = DependencyProperty.Register("MoveDownCommand", typeof(ICommand), typeof(AddEditRemoveListView), new PropertyMetadata(null));
        /// <summary>
        /// One visibility governs both move buttons, so through this property they can only be
        /// shown or hidden together.
        /// </summary>
        public static readonly DependencyProperty UpDownButtonVisibilityProperty = DependencyProperty.Register("UpDownButtonVisibility", typeof(Visibility), typeof(AddEditRemoveListView), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Both column flags default to false and are only stored on this control; its own code
        /// never reads them.
        /// </summary>
        public static readonly DependencyProperty AutoSizeColumnsProperty = DependencyProperty.Register("AutoSizeColumns", typeof(bool), typeof(AddEditRemoveListView), new PropertyMetadata(false));
        public static readonly DependencyProperty ExpandLastColumnProperty = DependencyProperty.Register("ExpandLastColumn", typeof(bool), typeof(AddEditRemoveListView), new PropertyMetadata(false));

        static AddEditRemoveListView()
        {
            // Without this override the control would take the style for Control, which has no
            // template, and render nothing; with it, the style keyed by this type supplies the
            // template.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(AddEditRemoveListView), new FrameworkPropertyMetadata(typeof(AddEditRemoveListView)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // This runs every time a template is applied, so a replaced template also replaces the
            // reference; the as-cast yields null rather than throwing when the part is missing or
            // of another type.
            this.listView = (this.Template.FindName("PART_ListView", this)) as ObrotroListView;
        }

        /// <summary>
        /// The wrappers below only forward to GetValue and SetValue. Bindings, styles and XAML set
        /// values through the dependency property system directly and skip these setters, so logic
        /// added to a setter would not run for them.
        /// </summary>
        public IEnumerable ItemsSource
        {
            // The cast cannot fail, because the registration only admits IEnumerable values or
            // null.
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public DataTemplate ListItemContentTemplate
        {
            get { return (DataTemplate)GetValue(ListItemContentTemplateProperty); }
            set { SetValue(ListItemContentTemplateProperty, value); }
        }

        public ViewBase ListViewTemplate
        {
            get { return ((ViewBase)GetValue(ListViewTemplateProperty)); }
            set { SetValue(ListViewTemplateProperty, value); }
        }

        public ICommand AddCommand
        {
            get { return (ICommand)GetValue(AddCommandProperty); }
            set { SetValue(AddCommandProperty, value); }
        }

        public string AddCommandText
        {
            get { return (string)GetValue(AddCommandTextProperty); }
            set { SetValue(AddCommandTextProperty, value); }
        }

        public Visibility AddButtonVisibility
        {
            get { return (Visibility)GetValue(AddButtonVisibilityProperty); }
            set { SetValue(AddButtonVisibilityProperty, value); }
        }

        public ICommand EditCommand
        {
            get { return (ICommand)GetValue(EditCommandProperty); }
            set { SetValue(EditCommandProperty, value); }
        }

        public string EditCommandText
        {
            get { return (string)GetValue(EditCommandTextProperty); }
            set { SetValue(EditCommandTextProperty, value); }
        }

        public Visibility EditButtonVisibility
        {
            get { return (Visibility)GetValue(EditButtonVisibilityProperty); }
            set { SetValue(EditButtonVisibilityProperty, value); }
        }

        public ICommand RemoveCommand
        {
            get { return (ICommand)GetValue(RemoveCommandProperty); }
            set { SetValue(RemoveCommandProperty, value); }
        }

        public string RemoveCommandText
        {
            get { return (string)GetValue(RemoveCommandTextProperty); }
            set { SetValue(RemoveCommandTextProperty, value); }
        }

        public Visibility RemoveButtonVisibility
        {
            get { return (Visibility)GetValue(RemoveButtonVisibilityProperty); }
            set { SetValue(RemoveButtonVisibilityProperty, value); }
        }

        public ICommand MoveUpCommand
        {
            get { return (ICommand)GetValue(MoveUpCommandProperty); }
            set { SetValue(MoveUpCommandProperty, value); }
        }

        public ICommand MoveDownCommand
        {
            get { return (ICommand)GetValue(MoveDownCommandProperty); }
            set { SetValue(MoveDownCommandProperty, value); }
        }

        public Visibility UpDownButtonVisibility
        {
            get { return (Visibility)GetValue(UpDownButtonVisibilityProperty); }
            set { SetValue(UpDownButtonVisibilityProperty, value); }
        }

        public bool AutoSizeColumns
        {
            get { return (bool)GetValue(AutoSizeColumnsProperty); }
            set { SetValue(AutoSizeColumnsProperty, value); }
        }

        public bool ExpandLastColumn
        {
            get { return (bool)GetValue(ExpandLastColumnProperty); }
            set { SetValue(ExpandLastColumnProperty, value); }
        }
    }
}
