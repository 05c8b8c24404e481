/*
 * An overlay that ignores focus and mouse input. It shows itself only when the primary screen runs
 * at a colour depth below 24 bits per pixel, such as 16.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls.Chrome
{
    public class DisplayDitherOverlay : Control
    {
        static DisplayDitherOverlay()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(DisplayDitherOverlay), new FrameworkPropertyMetadata(typeof(DisplayDitherOverlay)));
        }

        public DisplayDitherOverlay()
        {
            Focusable = false;
            IsHitTestVisible = false;
            Visibility = Visibility.Visible;

            Loaded += (s, e) =>
            {
                OnLoaded();
            };
        }

        private void OnLoaded()
        {
            // Decided once per Loaded event, so a display change after load is not picked up until
            // the control loads again.
            Visibility = ShouldShow() ? Visibility.Visible : Visibility.Collapsed;
        }

        private static bool ShouldShow()
        {
            var isLowBitDepth = System.Windows.Forms.Screen.PrimaryScreen.BitsPerPixel < 24;
            return isLowBitDepth;
        }
    }
}
