using System;
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls.TreeViewSupport
{
    /// <summary>
    /// Behaviors for <see cref="TreeViewItem"/> .
    /// Preconditions: none
    /// Postconditions: The attached properties
    ///                 defined for <see cref="TreeViewItemBehavior"/> class are updated accordingly
    /// </summary>
    public static class TreeViewItemBehavior
    {
        /// <summary>
        /// IsShowWhenSelected DependencyProperty
        /// </summary>
        public static readonly DependencyProperty
            IsShownWhenSelectedProperty =
                DependencyProperty.RegisterAttached(
                "IsShownWhenSelected",
                typeof(bool),
                typeof(TreeViewItemBehavior),
                new UIPropertyMetadata(false, OnIsShownWhenSelected));

        /// <summary>
        /// Accessor pair required for using the attached property from XAML.
        /// </summary>
        public static bool GetIsShownWhenSelected(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsShownWhenSelectedProperty);
        }

        public static void SetIsShownWhenSelected(DependencyObject obj, bool value)
        {
            obj.SetValue(IsShownWhenSelectedProperty, value);
        }

        private static void OnIsShownWhenSelected(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Set on anything other than a TreeViewItem, the property has no effect.
            TreeViewItem item = d as TreeViewItem;
            if (item == null)
                return;

            if (!(e.NewValue is bool))
                return;

            // The callback runs only when the value changes, so the handler is attached at most
            // once per item. The handler is static, so it holds no reference to an instance.
            if ((bool)e.NewValue)
                item.Selected += OnTreeViewItemSelected;
            else
                item.Selected -= OnTreeViewItemSelected;
        }

        private static void OnTreeViewItemSelected(object sender, RoutedEventArgs e)
        {
            // Only react to the Selected event raised by the TreeViewItem
            // whose IsSelected property was modified.  Ignore all ancestors
            // who are merely reporting that a descendant's Selected fired.
            if (!ReferenceEquals(sender, e.OriginalSource))
                return;

            TreeViewItem item = e.OriginalSource as TreeViewItem;

            // Scrolls the enclosing ScrollViewer so the selected item is visible.
            if (item != null)
                item.BringIntoView();
        }
    }
}
