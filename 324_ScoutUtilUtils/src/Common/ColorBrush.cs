/*
 * Supplies WPF brushes for status colors through two static classes. ColorBrush builds each brush
 * once, when the type is first used, and always returns that same instance. WindowTextColor parses
 * its color on every property read and checks high-contrast mode first. In high-contrast mode it
 * returns the system window-text brush in place of the custom color, so bindings should read these
 * properties again after the mode changes.
 */
namespace ScoutUtil.Utils.Common
{
    public static class ColorBrush
    {
        /// <summary>
        /// The shared converter parses the hex ARGB strings below; the static fields are
        /// initialised after it in textual order, which relies on this field being declared first.
        /// </summary>
        private static System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();

        /// <summary>
        /// Each field keeps its single brush for the life of the process, so the high-contrast
        /// setting has no effect on these brushes.
        /// </summary>
        public static readonly System.Windows.Media.Brush greenSuccess = (System.Windows.Media.SolidColorBrush)converter.ConvertFromString("#FF2CB672");

        public static readonly System.Windows.Media.Brush redFailure = (System.Windows.Media.SolidColorBrush)converter.ConvertFromString("#FFFF0000");

        public static readonly System.Windows.Media.Brush blueContinue = (System.Windows.Media.SolidColorBrush)converter.ConvertFromString("#FF3AB0E3");

        public static readonly System.Windows.Media.Brush grayText = (System.Windows.Media.SolidColorBrush)converter.ConvertFromString("#FF8F8F8F");

        public static readonly System.Windows.Media.Brush grayStatus = (System.Windows.Media.SolidColorBrush)converter.ConvertFromString("#FFEAEAEA");

        public static readonly System.Windows.Media.Brush orangeWarning = (System.Windows.Media.SolidColorBrush)converter.ConvertFromString("#FFFFA500");
    }

    public static class WindowTextColor
    {
        /// <summary>
        /// Captured once from SystemColors.WindowTextColor when the class is first used, and
        /// returned both for DefaultTextColor and for every color while high contrast is on.
        /// </summary>
        private static System.Windows.Media.SolidColorBrush WindowTextColorBrush = new System.Windows.Media.SolidColorBrush(System.Windows.SystemColors.WindowTextColor);
        private static System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
        /// <summary>
        /// Returns the shared system brush in high-contrast mode, otherwise a new brush parsed from
        /// the "#AARRGGBB" string, so each read outside high contrast allocates a new brush.
        /// </summary>
        static System.Windows.Media.Brush FromColorString(string colorString)
        {
            // In high contrast mode use the system window text color instead of custom colors.
            if (System.Windows.SystemParameters.HighContrast)
            {
                return WindowTextColorBrush;
            }
            return (System.Windows.Media.SolidColorBrush)converter.ConvertFromString(colorString);
        }
        /// <summary>
        /// Always the system window-text brush, whatever the contrast mode.
        /// </summary>
        public static System.Windows.Media.Brush DefaultTextColor {
            get
            {
                return WindowTextColorBrush;
            }
        }
        /// <summary>
        /// The getters below each hold the same hex strings as the matching ColorBrush fields, and
        /// they go through FromColorString so the high-contrast check is made on each read.
        /// </summary>
        public static System.Windows.Media.Brush greenSuccess {
            get
            {
                return FromColorString("#FF2CB672");
            }
        }

        public static System.Windows.Media.Brush redFailure {
            get
            {
                return FromColorString("#FFFF0000");
            }
        }

        public static System.Windows.Media.Brush blueContinue {
            get
            {
                return FromColorString("#FF3AB0E3");
            }
        }

        public static System.Windows.Media.Brush grayText {
            get
            {
                return FromColorString("#FF8F8F8F");
            }
        }

        public static System.Windows.Media.Brush grayStatus {
            get
            {
                return FromColorString("#FFEAEAEA");
            }
        }

        public static System.Windows.Media.Brush orangeWarning {
            get
            {
                return FromColorString("#FFFFA500");
            }
        }
    }
}
