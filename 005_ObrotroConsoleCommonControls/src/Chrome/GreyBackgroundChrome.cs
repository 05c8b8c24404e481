/*
 * Plain, non-focusable control with no properties of its own; its look comes wholly from the
 * default style keyed by its type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls.Chrome
{
    public class GreyBackgroundChrome : Control
    {
        static GreyBackgroundChrome()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(GreyBackgroundChrome), new FrameworkPropertyMetadata(typeof(GreyBackgroundChrome)));
        }

        public GreyBackgroundChrome()
        {
            Focusable = false;
        }
    }
}
