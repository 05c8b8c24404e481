using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Obrotro.Console.CommonControls.ListControls
{
    /// <summary>
    /// Represents a list box with checkable items
    /// </summary>
    public class ObrotroListBox : ListBox, IObrotroListControl
    {
        /// <summary>
        /// Identifies the CheckedItems dependency property.
        /// </summary>
        public static readonly DependencyProperty CheckedItemsProperty = DependencyProperty.RegisterAttached("CheckedItems", typeof(IList), typeof(ObrotroListBox), new PropertyMetadata(null, (d, e) =>
        {
            var listBox = d as ObrotroListBox;
            if (listBox == null) throw new System.ArgumentException("d has to be of type ObrotroListBox", "d");
            // This runs for any value set through SetValue or a binding. The property is
            // registered as attached, but only a ObrotroListBox is accepted.
            listBox._listSupport.OnCheckedItemsCollectionChanged(e);
        }));

        /// <summary>
        /// Identifies the IsHeaderChecked dependency property.
        /// </summary>
        public static readonly DependencyProperty IsHeaderCheckedProperty = DependencyProperty.RegisterAttached("IsHeaderChecked", typeof(bool?), typeof(ObrotroListBox), new PropertyMetadata(false, (d, e) =>
        {
            var listBox = d as ObrotroListBox;
            if (listBox == null) throw new System.ArgumentException("d has to be of type ObrotroListBox", "d");
            listBox._listSupport.OnHeaderCheckedChanged();
        }));

        /// <summary>
        /// Identifies the NoItemsPlaceholderProperty dependency property
        /// </summary>
        public static readonly DependencyProperty NoItemsPlaceholderProperty = DependencyProperty.Register(
            "NoItemsPlaceholder", typeof(string), typeof(ObrotroListBox), new UIPropertyMetadata(null));
    
        readonly ListSupport _listSupport;
    
        /// <summary>
        /// Ctor
        /// </summary>
        public ObrotroListBox()
        {
            // Created in the constructor because the property-changed callbacks dereference
            // _listSupport.
            _listSupport = new ListSupport(this);
        }

        /// <summary>
        /// Gets the ItemCollection of a ObrotroListBox, provides indirection for testing purposes.
        /// </summary>
        ItemCollection IObrotroListControl.Items { get { return Items; } }

        /// <summary>
        /// Gets the SelectedItems of a ObrotroListBox, provides indirection for testing purposes.
        /// </summary>
        IList IObrotroListControl.SelectedItems { get { return SelectedItems; } }

        /// <summary>
        /// Called when a key is pressed down
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            //On Space key pressed, check/uncheck each of the selected items in the listview
            if (e.Key == Key.Space && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                // Space toggles every selected item, not just the focused one. Handling it keeps
                // the key from reaching other handlers.
                ListSupport.ToggleSelectedItemsCheckedState(SelectedItems);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Collection of Checked items
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Need to be settable via XAML")]
        public IList CheckedItems
        {
            get { return (IList)GetValue(CheckedItemsProperty); }
            set { SetValue(CheckedItemsProperty, value); }
        }

        /// <summary>
        /// Header Checked state
        /// </summary>
        public bool? IsHeaderChecked
        {
            get { return (bool?)GetValue(IsHeaderCheckedProperty); }
            set { SetValue(IsHeaderCheckedProperty, value); }
        }

        /// <summary>
        /// Replacement text for when the data bound collection is empty.
        /// </summary>
        public string NoItemsPlaceholder
        {
            get { return (string) GetValue(NoItemsPlaceholderProperty); }
            set { SetValue(NoItemsPlaceholderProperty, value); }
        }

        /// <summary>
        /// Called when the ItemSource is Changed
        /// </summary>
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // List support is updated before the base class reacts to the new source.
            _listSupport.OnItemsSourceChangedWorker(oldValue, newValue);
            
            base.OnItemsSourceChanged(oldValue, newValue);
        }

        /// <summary>
        /// Called when IsKeyboardFocusWithin property changed.
        /// </summary>
        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);

            // Only gaining focus matters; losing it needs no work.
            if ((bool)e.NewValue == false)
            {
                return;
            }

            // if only one object in the list, focus always goes to the list,
            // but we need to actually go to the item. 
            // Select the item, then focus on it.

            if (Items.Count < 1)
            {
                // we're cheating and doing the focus traversal on the parent of the list ourselves.
                // It works better than trying to set up the focus traversal inside the list.
                var request = new TraversalRequest(FocusNavigationDirection.Down);
                // Empty list: focus moves on downward from the element that now holds it, so it
                // does not rest on a list with nothing to select.
                var parentElement = Keyboard.FocusedElement as UIElement;
                parentElement?.MoveFocus(request);
                return;
            }

            // set the default selection
            var defaultIndex = 0;
            // Picks the first enabled item whose container exists. Items without a generated
            // container are skipped, and index 0 is used if none qualifies.
            for (var itemIndex = 0; itemIndex < Items.Count; itemIndex++)
            {
                var listBoxItem = GetItemAtIndex(itemIndex);
                if (listBoxItem != null && listBoxItem.IsEnabled)
                {
                    defaultIndex = itemIndex;
                    break;
                }
            }

            // An existing selection is kept; the default is used only when nothing is selected.
            var newIndex = (SelectedIndex >= 0 ? SelectedIndex : defaultIndex);
            this.SelectedIndex = newIndex;

            // focus that one
            var newItem = GetItemAtIndex(newIndex);
            // newItem can be null when no container exists for that index.
            ObrotroFocusManager.Focus(newItem);
        }

        /// <summary>
        /// Called when left button of mouse is pressed inside ObrotroListBox
        /// </summary>
        /// <param name="e">Event data</param>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);

            if (SetFocusToClickedItem())
            {
                // The item is selected and focused first, so the toggle applies to the clicked
                // item. Marking the event handled stops ListBox's own click handling from changing
                // the selection again.
                ListSupport.ToggleSelectedItemsCheckedState(SelectedItems);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Finds the item that was active when the user clicked the left mouse button, 
        /// and sets the keyboard focus onto it.
        /// 
        /// This is required because the focus gets put onto the item when the 
        /// contents of the item are clicked, but not when the background of the item
        /// has been clicked.
        /// </summary>
        /// <returns>Returns true if focus was set to clicked item or its parent containers, false otherwise.</returns>
        private bool SetFocusToClickedItem()
        {
            for (var itemIndex = 0; itemIndex <= Items.Count; itemIndex++)
            {
                var listBoxItem = GetItemAtIndex(itemIndex);
                // IsMouseOver also covers the item's background, which does not move focus to the
                // item by itself.
                if (listBoxItem != null && listBoxItem.IsMouseOver)
                {
                    this.SelectedIndex = itemIndex;
                    ObrotroFocusManager.Focus(listBoxItem);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the UI item currently at the specified index, or null if it can't find anything.
        /// </summary>
        private ListBoxItem GetItemAtIndex(int index)
        {
            // Returns null for indexes that have no generated container.
            return this.ItemContainerGenerator.ContainerFromIndex(index) as ListBoxItem;
        }
        
        /// <summary>
        /// Called when the SelectedItem is changed
        /// Scrolls the selected object into view if it is out of view
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs eventArgs)
        {
            //scroll the selected object into view if it is out of view
            if (SelectedItem != null)
            {
                // The item is scrolled into view before base handling, so SelectionChanged
                // handlers run after the scroll.
                ScrollIntoView(SelectedItem);
            }
            
            base.OnSelectionChanged(eventArgs);
        }
    }
}
