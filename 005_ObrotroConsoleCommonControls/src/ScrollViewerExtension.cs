/*
 * Gives a ScrollViewer a minimum content width. While the viewer is narrower than
 * MinWidthBeforeScroll, its horizontal scroll bar is shown and the content's MaxWidth is held at
 * that minimum. Once the viewer is at least that wide, horizontal scrolling is disabled and the
 * cap on the content is lifted. Setting the property hooks SizeChanged, so the same check reruns
 * on every resize.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls
{
    public static class ScrollViewerExtension
    {
        #region Fields (1) 

        public static readonly DependencyProperty MinWidthBeforeScrollProperty =
            DependencyProperty.RegisterAttached("MinWidthBeforeScroll",
                                                typeof (double?),
                                                typeof (
                                                    ScrollViewerExtension),
                                                new UIPropertyMetadata(null, MinWidthChanged));

        #endregion Fields 

        #region Methods (4) 

        // Public Methods (2) 

        public static double? GetMinWidthBeforeScroll(DependencyObject obj)
        {
            return (double?) obj.GetValue(MinWidthBeforeScrollProperty);
        }

        public static void SetMinWidthBeforeScroll(DependencyObject obj, double? value)
        {
            obj.SetValue(MinWidthBeforeScrollProperty, value);
        }

        // Private Methods (2) 

        private static void MinWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // On any element other than a ScrollViewer the value is stored but has no effect.
            var sv = d as ScrollViewer;

            if (sv == null)
            {
                return;
            }

            // The direct call applies the new value at once instead of waiting for the next
            // resize.
            sv.SizeChanged += (s, ev) => UpdateScrollBarAndMaxSize(sv);
            UpdateScrollBarAndMaxSize(sv);
        }

        /// <summary>
        /// Update the content of the ScrollViewer based on the MinWidthBeforeScroll property
        /// </summary>
        private static void UpdateScrollBarAndMaxSize(ScrollViewer sv)
        {
            double? minWidth = GetMinWidthBeforeScroll(sv);

            if (minWidth.HasValue)
            {
                var width = minWidth.Value;

                // Example: with a minimum of 400, a viewer 300 wide shows its scroll bar and lets
                // the content grow to 400, while at 500 wide the bar is disabled and the content
                // fits the viewer. A null value skips both branches, so the last settings stay in
                // place.
                if (sv.ActualWidth < width)
                {
                    sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;

                    var element = sv.Content as FrameworkElement;

                    if (element != null)
                    {
                        element.MaxWidth = width;
                    }
                }
                else
                {
                    sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;

                    var element = sv.Content as FrameworkElement;

                    if (element != null)
                    {
                        element.MaxWidth = double.MaxValue;
                    }
                }
            }
        }

        #endregion Methods 
    }
}
