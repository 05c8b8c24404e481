using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Obrotro.DeliveryServices.Admin.Presentation.Converters
{
    /// <summary>
    /// Converts a list view to the width left for its last grid column: the list's width less the
    /// other columns and the vertical scroll bar. NaN (auto width) when nothing is left.
    /// </summary>
    public class ListViewWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var listView = value as ListView;
            var gridView = listView == null ? null : listView.View as GridView;
            if (gridView == null || gridView.Columns.Count == 0)
            {
                return double.NaN;
            }

            double otherColumns = gridView.Columns.Take(gridView.Columns.Count - 1).Sum(column => column.ActualWidth);
            double remaining = listView.ActualWidth - otherColumns - SystemParameters.VerticalScrollBarWidth;
            return remaining > 0 ? remaining : double.NaN;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
