/*
 * A GridViewColumn whose Width is always coerced to FixedWidth, so resize attempts snap back: with
 * FixedWidth 120, a drag that asks for 200 is coerced to 120. Changing FixedWidth runs the
 * coercion again. The default NaN makes the column size to its content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    public class FixedWidthColumn : GridViewColumn
    {
        public static readonly DependencyProperty FixedWidthProperty =
            DependencyProperty.Register(
                "FixedWidth", typeof(double), typeof(FixedWidthColumn),
                new FrameworkPropertyMetadata(double.NaN, OnFixedWidthChanged));

        static FixedWidthColumn()
        {
            WidthProperty.OverrideMetadata(
                typeof(FixedWidthColumn),
                new FrameworkPropertyMetadata(null, OnCoerceWidth));
        }

        /// <summary>
        /// Any instance of this class gets FixedWidth back and its requested width is ignored; any
        /// other object keeps its base value.
        /// </summary>
        private static object OnCoerceWidth(DependencyObject obj, object baseValue)
        {
            var fixedColumn = obj as FixedWidthColumn;
            if (fixedColumn != null)
            {
                return fixedColumn.FixedWidth;
            }

            return baseValue;
        }

        public double FixedWidth
        {
            get { return (double)GetValue(FixedWidthProperty); }
            set { SetValue(FixedWidthProperty, value); }
        }

        private static void OnFixedWidthChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var fixedColumn = obj as FixedWidthColumn;
            if (fixedColumn != null)
            {
                // Coercion runs only when Width is set or re-coerced, so this call is what carries
                // a new FixedWidth over to Width.
                fixedColumn.CoerceValue(WidthProperty);
            }
        }
    }
}
