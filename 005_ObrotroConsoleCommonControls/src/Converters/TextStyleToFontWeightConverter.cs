/*
 * Returns the FontWeight stored for the bound style in the preset table.
 */
using System;
using System.Windows.Data;
using Obrotro.Console.CommonControls.Text;

namespace Obrotro.Console.CommonControls.Converters
{
    /// <summary>
    /// Maps a ObrotroTextStyle to its FontWeight from the preset table.
    /// </summary>
    public class TextStyleToFontWeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var cValue = value as ObrotroTextStyle?;
            // Any input that is not a ObrotroTextStyle, null included, is treated as Base before
            // the lookup.
            var style = cValue ?? ObrotroTextStyle.Base;

            // Example: Title gives Bold, Header1 gives SemiBold and Base gives Regular.
            return TextStyleDefinition.StyleToStyleDef[style].Weight;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
