/*
 * Maps a Boolean binding to the Visibility values set in IfTrue and IfFalse, which default to
 * Visible and Collapsed, and maps back again; an input of the wrong type yields
 * DependencyProperty.UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.Converters
{
    public sealed class BoolToVisibilityConverter : IValueConverter
    {
        public BoolToVisibilityConverter()
        {
            IfTrue = Visibility.Visible;
            IfFalse = Visibility.Collapsed;
        }

        public Visibility IfTrue { get; set; }
        public Visibility IfFalse { get; set; }

        #region IValueConverter Members

        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (!(value is Boolean))
            {
                return DependencyProperty.UnsetValue;
            }

            var visibility = (Boolean) value ? IfTrue : IfFalse;
            return visibility;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (!(value is Visibility))
            {
                return DependencyProperty.UnsetValue;
            }

            // Only whether the value is Visible matters: Visible gives true when IfTrue is
            // Visible, false when only IfFalse is Visible, and true when neither is; any other
            // Visibility gives false.
            var visibility = ((Visibility) value == Visibility.Visible);

            if (visibility && IfTrue == Visibility.Visible)
            {
                return true;
            }

            if (visibility && IfFalse == Visibility.Visible)
            {
                return false;
            }

            return visibility;
        }

        #endregion
    }
}
