/*
 * Picks a text brush from three bound values: a ObrotroTextColor, an enabled flag and a
 * VisualStyle. Each input falls back to a default when it is not of the expected type, so unset or
 * mistyped bindings still yield a brush. The colour selects the case, the style picks the dark or
 * light set, and the enabled flag picks the normal or disabled brush within it. The result is one
 * of the CommonColors brushes.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Obrotro.Console.CommonControls.Chrome;
using Obrotro.Console.CommonControls.Text;

namespace Obrotro.Console.CommonControls.Converters
{
    public class TextColorConverter : IMultiValueConverter
    {
        /// <summary>
        /// Reads values[0] to values[2] by position, so the binding must supply at least three
        /// values or an IndexOutOfRangeException is thrown.
        /// </summary>
        public object Convert(object[] values, Type targetType, System.Object parameter, CultureInfo culture)
        {
            // An unset binding (DependencyProperty.UnsetValue) is not a ObrotroTextColor, so it
            // reads as Base.
            var color = GetObrotroTextColor(values[0]);
            // Anything but a bool, including an unset value, counts as enabled.
            var isEnabled = GetIsEnabled(values[1]);
            var style = GetVisualStyle(values[2]);
            // Only Dark selects the dark brushes; Light, a fallback from a bad value and any other
            // VisualStyle member all use the light set.
            var isDark = (style == VisualStyle.Dark);
            // Every colour has four brushes: light or dark, each enabled or disabled. A new
            // ObrotroTextColor needs all four here. Otherwise it reaches the default branch and
            // throws.
            switch (color)
            {
                case ObrotroTextColor.Base:
                    if (isDark)
                    {
                        return isEnabled ? CommonColors.BaseTextBrushDark : CommonColors.DisabledBaseTextBrushDark;
                    }
                    else
                    {
                        return isEnabled ? CommonColors.BaseTextBrush : CommonColors.DisabledBaseTextBrush;
                    }
                case ObrotroTextColor.Medium:
                    // Example: Medium, disabled and Dark give DisabledMediumTextBrushDark.
                    if (isDark)
                    {
                        return isEnabled ? CommonColors.MediumTextBrushDark : CommonColors.DisabledMediumTextBrushDark;
                    }
                    else
                    {
                        return isEnabled ? CommonColors.MediumTextBrush : CommonColors.DisabledMediumTextBrush;
                    }
                // The Light colour maps to the Info brushes, not to brushes named Light.
                case ObrotroTextColor.Light:
                    if (isDark)
                    {
                        return isEnabled ? CommonColors.InfoTextBrushDark : CommonColors.DisabledInfoTextBrushDark;
                    }
                    else
                    {
                        return isEnabled ? CommonColors.InfoTextBrush : CommonColors.DisabledInfoTextBrush;
                    }
                case ObrotroTextColor.Title:
                    if (isDark)
                    {
                        return isEnabled ? CommonColors.TitleTextBrushDark : CommonColors.DisabledTitleTextBrushDark;
                    }
                    else
                    {
                        return isEnabled ? CommonColors.TitleTextBrush : CommonColors.DisabledTitleTextBrush;
                    }
                // White has its own light and dark pairs; TextStyleToTextColorConverter returns
                // White for selected text.
                case ObrotroTextColor.White:
                    if (isDark)
                    {
                        return isEnabled ? CommonColors.WhiteTextBrushDark : CommonColors.DisabledWhiteTextBrushDark;
                    }
                    else
                    {
                        return isEnabled ? CommonColors.WhiteTextBrush : CommonColors.DisabledWhiteTextBrush;
                    }
                // Reached only by enum values with no case above, such as an integer cast to
                // ObrotroTextColor.
                default:
                    throw new InvalidOperationException("Unknown ObrotroTextColor: " + color);
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, System.Object parameter, CultureInfo culture)
        {
            // Conversion is one way, so a binding that writes back will throw here.
            throw new NotImplementedException();
        }

        static private VisualStyle GetVisualStyle(object o)
        {
            // The as cast yields null for anything that is not a boxed VisualStyle, which then
            // falls back to Light.
            var style = o as VisualStyle?;
            if (!style.HasValue)
            {
                return VisualStyle.Light;
            }
            return style.Value;
        }

         static private bool GetIsEnabled(object o)
        {
            var isEnabled = o as bool?;
            return isEnabled ?? true;
        }

        static private ObrotroTextColor GetObrotroTextColor(object value)
        {
            var cValue = value as ObrotroTextColor?;
            if (!cValue.HasValue)
            {
                return ObrotroTextColor.Base;
            }
            return cValue.Value;
        }
    }
}
