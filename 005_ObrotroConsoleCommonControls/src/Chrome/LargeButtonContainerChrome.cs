/*
 * Content host with no behaviour of its own; its static constructor makes the theme style keyed by
 * this type apply.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls.Chrome
{
    public class LargeButtonContainerChrome : ContentControl
    {
        static LargeButtonContainerChrome()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(LargeButtonContainerChrome), new FrameworkPropertyMetadata(typeof(LargeButtonContainerChrome)));
        }
    }
}
