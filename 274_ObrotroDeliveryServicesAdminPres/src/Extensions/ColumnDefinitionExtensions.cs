/*
 * Attached double property for a Grid ColumnDefinition that gives a percentage limit on the width
 * of the elements in that column, read by GridExtensions when it builds MaxWidth bindings.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Presentation.Extensions
{
    public sealed class ColumnDefinitionExtensions: DependencyObject
    {
        public const string MaxWidthPercentPropertyName = "MaxWidthPercent";

        public static readonly DependencyProperty MaxWidthPercentProperty =
            DependencyProperty.RegisterAttached(
                MaxWidthPercentPropertyName,
                typeof (double),
                typeof (ColumnDefinitionExtensions), new UIPropertyMetadata(DefaultMaxWidthPercent));

        /// <summary>
        /// The default of -1 is not positive, so GridExtensions leaves columns without a set value
        /// unbound.
        /// </summary>
        public const double DefaultMaxWidthPercent = -1;


        public static double GetMaxWidthPercent(DependencyObject column)
        {
            return (double)column.GetValue(MaxWidthPercentProperty);
        }

        public static void SetMaxWidthPercent(DependencyObject column, double value)
        {
            column.SetValue(MaxWidthPercentProperty, value);
        }
    }
}
