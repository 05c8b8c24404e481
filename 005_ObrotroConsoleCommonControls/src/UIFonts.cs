using System.Windows;
using System.Windows.Media;

namespace Obrotro.Console.CommonControls
{
    /// <summary>
    /// The fonts the console's controls are drawn in.
    /// </summary>
    public static class UIFonts
    {
        /// <summary>
        /// The font of the console's text: the system's message font.
        /// </summary>
        public static FontFamily BaseFont
        {
            get { return SystemFonts.MessageFontFamily; }
        }
    }
}
