/*
 * Control that exposes a LogoColor choice, defaulting to Grey, with its look supplied by the style
 * keyed by its type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls.Chrome
{
    public class ObrotroLogoChrome : Control
    {
        /// <summary>
        /// No change callback is registered, so a colour change runs no code here.
        /// </summary>
        public static readonly DependencyProperty LogoColorProperty = DependencyProperty.Register(
            "LogoColor",
            typeof(LogoColor),
            typeof(ObrotroLogoChrome),
            new UIPropertyMetadata(LogoColor.Grey));

        static ObrotroLogoChrome()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ObrotroLogoChrome), new FrameworkPropertyMetadata(typeof(ObrotroLogoChrome)));
        }

        public LogoColor LogoColor
        {
            get { return (LogoColor)GetValue(LogoColorProperty); }
            set { SetValue(LogoColorProperty, value); }
        }
    }
}
