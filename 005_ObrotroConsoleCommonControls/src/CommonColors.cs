using System.Windows.Media;

namespace Obrotro.Console.CommonControls
{
    /// <summary>
    /// The text brushes of the console, each frozen so it can be shared across threads. Every colour
    /// has a light and a dark look, enabled and disabled; disabled text is drawn at 40% opacity.
    /// </summary>
    public static class CommonColors
    {
        public static readonly Brush BaseTextBrush = Create("#FF333333", 1.0);
        public static readonly Brush DisabledBaseTextBrush = Create("#FF333333", 0.4);
        public static readonly Brush BaseTextBrushDark = Create("#FFFFFFFF", 1.0);
        public static readonly Brush DisabledBaseTextBrushDark = Create("#FFFFFFFF", 0.4);
        public static readonly Brush MediumTextBrush = Create("#FF666666", 1.0);
        public static readonly Brush DisabledMediumTextBrush = Create("#FF666666", 0.4);
        public static readonly Brush MediumTextBrushDark = Create("#FFCCCCCC", 1.0);
        public static readonly Brush DisabledMediumTextBrushDark = Create("#FFCCCCCC", 0.4);
        public static readonly Brush InfoTextBrush = Create("#FF888888", 1.0);
        public static readonly Brush DisabledInfoTextBrush = Create("#FF888888", 0.4);
        public static readonly Brush InfoTextBrushDark = Create("#FFAAAAAA", 1.0);
        public static readonly Brush DisabledInfoTextBrushDark = Create("#FFAAAAAA", 0.4);
        public static readonly Brush TitleTextBrush = Create("#FF1A1A1A", 1.0);
        public static readonly Brush DisabledTitleTextBrush = Create("#FF1A1A1A", 0.4);
        public static readonly Brush TitleTextBrushDark = Create("#FFFFFFFF", 1.0);
        public static readonly Brush DisabledTitleTextBrushDark = Create("#FFFFFFFF", 0.4);
        public static readonly Brush WhiteTextBrush = Create("#FFFFFFFF", 1.0);
        public static readonly Brush DisabledWhiteTextBrush = Create("#FFFFFFFF", 0.4);
        public static readonly Brush WhiteTextBrushDark = Create("#FFFFFFFF", 1.0);
        public static readonly Brush DisabledWhiteTextBrushDark = Create("#FFFFFFFF", 0.4);

        private static Brush Create(string color, double opacity)
        {
            var brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(color)) { Opacity = opacity };
            brush.Freeze();
            return brush;
        }
    }
}
