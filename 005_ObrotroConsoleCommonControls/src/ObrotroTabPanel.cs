using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Obrotro.Console.CommonControls
{
    /// <summary>
    /// Tab panel that numbers tab headers by their arranged position on each row of the strip.
    /// </summary>
    public class ObrotroTabPanel : TabPanel
    {
        /// <summary>
        /// TabItem Header index in panel. It may be different from actual index in tab control if some tabitems are hidden. 
        /// </summary>
        public static readonly DependencyProperty TabXIndexProperty =
                  DependencyProperty.RegisterAttached("TabXIndex",
                  typeof (int),
                  typeof (ObrotroTabPanel), new UIPropertyMetadata(0));

        public static readonly DependencyProperty BorderHiddenProperty =
                  DependencyProperty.RegisterAttached(
                        "BorderHidden", typeof(bool), typeof(ObrotroTabPanel),
                        new UIPropertyMetadata(false));

        /// <summary>
        /// Measures the child elements of a <see cref="T:System.Windows.Controls.Primitives.TabPanel"/> in anticipation of arranging them during the <see cref="M:System.Windows.Controls.Primitives.TabPanel.ArrangeOverride(System.Windows.Size)"/> pass.
        /// </summary>
        /// <param name="arrangeSize">The size that this <see cref="T:System.Windows.Controls.Primitives.TabPanel"/> object can give to child elements.</param>
        /// <returns>
        /// The size that the <see cref="T:System.Windows.Controls.Primitives.TabPanel"/> object determines it requires during layout, based on its calculations of child object allotted sizes.
        /// </returns>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            // re-arrange first, kind of optimization. Required to find where is first tab header is in the panel
            Size result = base.ArrangeOverride(arrangeSize);

            // in this stage actually result == arrangeSize

            var lines = from x in Children.OfType<FrameworkElement>()
                        group x by x.TranslatePoint(new Point(), this).Y;

            // Rows are grouped by exact equality of each child's arranged top Y. This depends on
            // the base arrange having just placed the children.
            foreach (var line in lines)
            {
                var orderedLine =
                    line.OrderBy(x => x.TranslatePoint(new Point(), this).X).ToList();

                // The index restarts at 0 on each row. Example: two rows of three headers get 0,
                // 1, 2 on each row, ordered left to right.
                int i = 0;
                foreach (var item in orderedLine)
                {
                    SetTabXIndex(item, i);
                    i++;
                }
            }

            return result;
        }

        public static int GetTabXIndex(DependencyObject obj)
        {
            return (int)obj.GetValue(TabXIndexProperty);
        }

        public static void SetTabXIndex(DependencyObject obj, int value)
        {
            obj.SetValue(TabXIndexProperty, value);
        }

        public static bool GetBorderHidden(DependencyObject obj)
        {
            return (bool) obj.GetValue(BorderHiddenProperty);
        }

        public static void SetBorderHidden(DependencyObject obj, bool value)
        {
            obj.SetValue(BorderHiddenProperty, value);
        }
    }
}
