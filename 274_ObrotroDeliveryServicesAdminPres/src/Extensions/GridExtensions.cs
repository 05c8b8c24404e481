/*
 * Attached bool property for a Grid that, once the grid is initialized, binds each single-column
 * child's MaxWidth to the grid's ActualWidth, scaled by the MaxWidthPercent set on the child's
 * column. Setting the property subscribes to Initialized; the handler builds the bindings once and
 * then unsubscribes. Children spanning several columns, elements that are not FrameworkElements
 * and columns without a positive percentage are skipped.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Obrotro.DeliveryServices.Admin.Presentation.Converters;
using Obrotro.DeliveryServices.Admin.Presentation.Properties;

namespace Obrotro.DeliveryServices.Admin.Presentation.Extensions
{
    public sealed class GridExtensions: DependencyObject
    {
        private const string UseMaxWidthPercentsPropertyName = "UseMaxWidthPercents";

        public static readonly DependencyProperty UseMaxWidthPercentsProperty =
            DependencyProperty.RegisterAttached(
                UseMaxWidthPercentsPropertyName,
                typeof(bool),
                typeof(GridExtensions), new UIPropertyMetadata(false, OnUseMaxWidthPercentsPropertyChanged));


        public static bool GetUseMaxWidthPercents(DependencyObject grid)
        {
            return (bool)grid.GetValue(UseMaxWidthPercentsProperty);
        }

        public static void SetUseMaxWidthPercents(DependencyObject grid, bool value)
        {
            grid.SetValue(UseMaxWidthPercentsProperty, value);
        }

        /// <summary>
        /// Throws ArgumentException for anything other than a Grid, and defers the real work until
        /// the grid's columns and children exist.
        /// </summary>
        public static void OnUseMaxWidthPercentsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            var grid = source as Grid;
            if( grid == null )
            {
                throw new ArgumentException(string.Format(Resources.ControlExtensions_Error_PropertyCanOnlyBeUsedWithControlInstancesOfType
                                                         , UseMaxWidthPercentsPropertyName
                                                         , typeof(Grid).FullName) );
            }
            
            grid.Initialized += OnGridInitialized;
        }

        private static void OnGridInitialized(object sender, EventArgs e)
        {
            var grid = sender as Grid;
            if( grid == null )
            {
                return;
            }

            SetMaxWidthBindings(grid);

            // Detaching after one run means the bindings are built only once per subscription.
            grid.Initialized -= OnGridInitialized;
        }

        private static void SetMaxWidthBindings(Grid grid)
        {
            // Column index mapped to its MaxWidthPercent, so each child can look up its column's
            // value.
            var maxWidthPercentPerColumnIndex = new System.Collections.Generic.Dictionary<int, double>();
            // Read at initialization time; when it is false, any existing MaxWidth binding on a
            // qualifying child is cleared instead of set.
            var useMaxWidthPercents = (bool)grid.GetValue(GridExtensions.UseMaxWidthPercentsProperty);
            for (int i = 0; i < grid.ColumnDefinitions.Count; i++)
            {
                var  columnDefinition = grid.ColumnDefinitions[i];
                var maxWidthAsPercent = (double)columnDefinition.GetValue(ColumnDefinitionExtensions.MaxWidthPercentProperty);
                maxWidthPercentPerColumnIndex.Add(i, maxWidthAsPercent);
            }

            foreach (UIElement gridChild in grid.Children)
            {
                //If the child spans multiple columns, then leave it alone by ignoring it.
                if (Grid.GetColumnSpan(gridChild) > 1)
                {
                    continue;
                }

                var gridChildAsWPFControl = gridChild as FrameworkElement;
                if (gridChildAsWPFControl == null)
                {
                    continue;
                }

                var columnIndex = Grid.GetColumn(gridChildAsWPFControl);
                var maxWidthPercent = maxWidthPercentPerColumnIndex[columnIndex];

                // Written as a negated comparison so NaN fails as well as zero and the -1 default.
                if (!(maxWidthPercent > 0))
                {
                    continue;
                }

                if (!useMaxWidthPercents)
                {
                    BindingOperations.ClearBinding(gridChildAsWPFControl, FrameworkElement.MaxWidthProperty);
                }
                else
                {
                    // FallbackValue uses the child's current ActualWidth when the binding cannot
                    // produce a value.
                    var binding = new Binding { Path = new PropertyPath("MaxWidth"), FallbackValue = gridChildAsWPFControl.ActualWidth };
                    binding.Source = grid;
                    binding.Path = new PropertyPath("ActualWidth");
                    binding.Converter = new PercentageConverter();
                    // The converter receives the grid's ActualWidth as value and the column's
                    // percent as parameter, for example 400 and 25.
                    binding.ConverterParameter = maxWidthPercentPerColumnIndex[columnIndex];

                    gridChildAsWPFControl.SetBinding(FrameworkElement.MaxWidthProperty, binding);
                }
            }
        }
    }
}
