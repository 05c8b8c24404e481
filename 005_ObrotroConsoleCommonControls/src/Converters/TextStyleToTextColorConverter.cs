using System;
using System.Globalization;
using System.Windows.Data;
using Obrotro.Console.CommonControls.Text;

namespace Obrotro.Console.CommonControls.Converters
{
    /// <summary>
    /// Returns a ObrotroTextColor, not a brush. It needs at least two values: the style, then a
    /// selected flag.
    /// </summary>
    public class TextStyleToTextColorConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var style = values[0] as ObrotroTextStyle?;
            var isSelected = values[1] as bool?;

            // Selection overrides the preset colour with White. A null or non-bool flag counts as
            // not selected.
            if (isSelected == true)
            {
                return ObrotroTextColor.White;
            }

            return TextStyleDefinition.StyleToStyleDef[style ?? ObrotroTextStyle.Base].Color;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
