using System;
using System.Collections.Generic;
using System.Windows;

namespace Obrotro.Console.CommonControls
{
    public static class WpfExtensions
    {
        /// <summary>
        ///     Safely gets the parent.  Standard WPF implementation
        ///     throws if you don't get the right type (Visual or Visual3D)
        /// </summary>
        public static DependencyObject SafeGetParent(this DependencyObject reference)
        {
            // VisualTreeHelper.GetParent accepts only Visual and Visual3D. Content elements use
            // their logical Parent, and anything else has no parent here.
            if (reference is System.Windows.Media.Visual ||
                reference is System.Windows.Media.Media3D.Visual3D)
            {
                return System.Windows.Media.VisualTreeHelper.GetParent(reference);
            }

            var fce = reference as FrameworkContentElement;

            if (fce == null)
            {
                return null;
            }

            return fce.Parent;
        }

        /// <summary>
        /// Safely get Visual Child Count without throwing if not a visual
        /// </summary>
        public static int SafeGetChildrenCount(this DependencyObject reference)
        {
            // Non-visuals count as having no children, so tree walks stop at them instead of
            // throwing.
            if (reference is System.Windows.Media.Visual ||
                reference is System.Windows.Media.Media3D.Visual3D)
            {
                return System.Windows.Media.VisualTreeHelper.GetChildrenCount(reference);
            }
            return 0;
        }

        /// <summary>
        /// Find Child that meets the condition
        /// </summary>
        /// <param name="dpObj">Parent to search from</param>
        /// <param name="condition">Condition to stop search</param>
        /// <returns>Child</returns>
        public static DependencyObject FindVisualChild(this DependencyObject dpObj, Predicate<DependencyObject> condition)
        {
            // Depth-first, pre-order search. Each child is tested before its descendants, and the
            // first match wins. The start object itself is never tested.
            int count = dpObj.SafeGetChildrenCount();

            for (int i = 0; i < count; i++)
            {
                DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(dpObj, i);

                if (condition(child))
                {
                    return child;
                }

                DependencyObject descendent = child.FindVisualChild(condition);

                if (descendent != null)
                {
                    return descendent;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the index of the GridViewRowPresenter child that contains the item. It returns
        /// -1 when no presenter is above the item.
        /// </summary>
        public static int GetColumnIndexInListView(DependencyObject itemInListView)
        {
            DependencyObject current = itemInListView;

            // starting from current we walk up the parents until we find the GridViewRowPresenter
            DependencyObject parent = current.SafeGetParent();

            // Climb while tracking the last node below the presenter. That node is the presenter's
            // direct child to look up.
            while (parent != null && !(parent is System.Windows.Controls.GridViewRowPresenter))
            {
                current = parent;
                parent = current.SafeGetParent();
            }

            if (parent == null)
            {
                return -1;
            }

            // then we look through its children by index until we find the current object
            int gridViewRowPresenterChildrenCount = parent.SafeGetChildrenCount();

            for (int i = 0; i < gridViewRowPresenterChildrenCount; i++)
            {
                DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);

                if (child == current)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Find Parent that meets the condition
        /// </summary>
        /// <param name="dpObj">Child object to search from</param>
        /// <param name="condition">Condition to stop search</param>
        /// <returns>Parent</returns>
        public static DependencyObject FindVisualParent(this DependencyObject dpObj, Predicate<DependencyObject> condition)
        {
            // The start object itself is never tested. Once the top is passed, condition is called
            // with null, so it must accept null.
            while (dpObj != null)
            {
                dpObj = dpObj.SafeGetParent();

                if (condition(dpObj))
                {
                    return dpObj;
                }
            }

            return null;
        }

        public static T FindVisualParent<T>(this DependencyObject dpObj)
            where T : DependencyObject
        {
            // A type test is false for null, so this returns null when no ancestor matches.
            return (T)(FindVisualParent(dpObj, x => x is T));
        }

        public static T FindVisualChild<T>(this DependencyObject dpObj) where T : DependencyObject
        {
            return (T)(FindVisualChild(dpObj, x => x is T)); 
        }

        /// <summary>
        /// Adds a set of DependencyProperties from the specified object to this Control.
        /// This is useful to allow Control to transparently support styles of child components.
        /// </summary>
        public static void AddPropertyForwarders(this FrameworkElement frameworkElement, object source,
                                                 IEnumerable<DependencyProperty> props)
        {
            foreach (var prop in props)
            {
                // Only values from defaults, inheritance or styles are replaced. Local values,
                // template values and existing bindings are kept.
                if (
                    AcceptableSourceToOverwrite(
                        DependencyPropertyHelper.GetValueSource(frameworkElement, prop).BaseValueSource) &&
                    frameworkElement.GetBindingExpression(prop) == null)
                {
                    // Attached-property path syntax. For example, TextBox.TextProperty gives
                    // "(TextBox.Text)", read from source.
                    var binding =
                        new System.Windows.Data.Binding(
                            string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                          "({0}.{1})", prop.OwnerType.Name,
                                          prop.Name))
                            {
                                Source = source
                            };
                    frameworkElement.SetBinding(prop, binding);
                }
            }
        }

        private static bool AcceptableSourceToOverwrite(BaseValueSource source)
        {
            return source == BaseValueSource.Default || source == BaseValueSource.
                                                                                 Inherited ||
                   source == BaseValueSource.DefaultStyle ||
                   source == BaseValueSource.DefaultStyleTrigger || source ==
                                                                              BaseValueSource.Style ||
                   source == BaseValueSource.StyleTrigger;
        }
    }
}
