/*
 * Searches WPF visual trees. FindVisualChildren yields every descendant of a type in depth-first
 * pre-order. GetFocusableControlsOrderedByTabIndex keeps the focusable Controls among them, sorted
 * by TabIndex. FindFirstFocusableAndVisibleElement picks the first visible, enabled one,
 * preferring a checked CheckBox or a selected ListBoxItem when the first is of that kind.
 * FindVisualChild stops at the first depth-first match and FindVisualParent walks upward. The two
 * list-based methods turn any exception into null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Obrotro.DeliveryServices.Admin.Presentation.WPFUtils
{
    public static class VisualTreeUtils
    {
        #region Public Interface
        public static UIElement FindFirstFocusableAndVisibleElement(UIElement element)
        {
            try
            {
                List<Control> orderedControls = GetFocusableControlsOrderedByTabIndex(element);
                if (orderedControls != null)
                {
                    var visibleAndEnabled = orderedControls.Where(x => x.Visibility == Visibility.Visible && x.IsEnabled);
                    // Materializes the filter once so it can be scanned again below without
                    // re-evaluating it.
                    IList<Control> visibleAndEnabledList = visibleAndEnabled as IList<Control> ?? visibleAndEnabled.ToList();
                    Control topFocusableElement = visibleAndEnabledList.FirstOrDefault();
                    // If the first control is a CheckBox but a later CheckBox is checked, the
                    // checked one is returned instead; the loop returns on its first match.
                    if (topFocusableElement is CheckBox)
                    {
                        foreach (var checkBox in visibleAndEnabledList.OfType<CheckBox>().Where(checkBox => checkBox.IsChecked == true))
                        {
                            return checkBox;
                        }
                    }
                    // Gives the same preference to the first selected ListBoxItem when the first
                    // control is a ListBoxItem.
                    if (topFocusableElement is ListBoxItem)
                    {
                        foreach (var listBoxItem in visibleAndEnabledList.OfType<ListBoxItem>().Where(listBoxItem => listBoxItem.IsSelected))
                        {
                            return listBoxItem;
                        }
                    }
                    // Null when no control is both visible and enabled.
                    return topFocusableElement;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        public static List<Control> GetFocusableControlsOrderedByTabIndex(UIElement element)
        {
            try
            {
                if (element == null)
                {
                    return null;
                }

                List<UIElement> visualChildren = FindVisualChildren<UIElement>(element).ToList();

                // A null element, or one with no descendants, gives null rather than an empty
                // list; descendants that include no focusable Control give an empty list.
                if (visualChildren.Count <= 0)
                {
                    return null;
                }

                // orderby is stable, so controls with equal TabIndex keep visual-tree order; WPF's
                // default TabIndex is int.MaxValue, so controls without a set TabIndex sort after
                // the numbered ones.
                var orderedControls = from control in visualChildren.OfType<Control>().Where(ctrl => ctrl.Focusable).ToList()
                                      orderby control.TabIndex
                                      select control;
                return orderedControls.ToList();
            }
            catch { return null; }
        }
        #endregion

        #region Private Methods
        // See MSDN for instructions on how to use these helper methods:  http://msdn.microsoft.com/en-us/library/bb613579.aspx
        // Helper to search down the VisualTree.
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj == null)
                yield break;

            int childCount = VisualTreeHelper.GetChildrenCount(depObj);
            for (int i = 0; i < childCount; i++)
            {
                DependencyObject childObj = VisualTreeHelper.GetChild(depObj, i);
                if (childObj == null) continue;
                // A matching child is yielded before its own descendants, and the recursion also
                // enters non-matching children. For Grid → [Button, StackPanel → [TextBox]],
                // asking for Control yields Button then TextBox.
                var child = childObj as T;
                if (child != null)
                    yield return child;

                foreach (T childOfChild in FindVisualChildren<T>(childObj))
                    yield return childOfChild;
            }
        }

        // Helper to search the visual tree for the first child matching the specified T.
        public static T FindVisualChild<T>(DependencyObject parentElement) where T : DependencyObject
        {
            if (parentElement == null)
            {
                return null;
            }

            T childElement = null;

            int intChildren = VisualTreeHelper.GetChildrenCount(parentElement);

            for (int intLoop = 0; intLoop < intChildren; intLoop++)
            {
                DependencyObject childElementf = VisualTreeHelper.GetChild(parentElement, intLoop);

                var result = childElementf as T;
                // A non-matching child is searched all the way down before its next sibling is
                // looked at, so a deep match under the first child wins over a direct match in the
                // second child.
                if (result == null)
                {
                    childElement = FindVisualChild<T>(childElementf);
                    if (childElement != null)
                    {
                        break;
                    }
                    continue;
                }

                childElement = (T)childElementf;
                break;
            }

            return childElement;
        }

        //This does the reverse of the visual tree and finds its parent instead of children elements.
        //Returns null if no matching parent is found.
        public static TObject FindVisualParent<TObject>(UIElement child) where TObject : UIElement
        {
            if (child == null)
            {
                return null;
            }

            while (true)
            {
                // A parent that is not a UIElement ends the walk with null, even if a higher
                // ancestor would match; the starting element itself is never tested.
                var parent = VisualTreeHelper.GetParent(child) as UIElement;
                if (parent != null)
                {
                    var thing = parent as TObject;
                    if (thing != null)
                    {
                        return thing;
                    }
                    child = parent;
                    continue;
                }
                return null;
            }
        }
        #endregion

    }
}
