/*
 * Subclass of SplitButtonChrome that only gives itself a default style keyed by its own type.
 */
using System.Windows;

namespace Obrotro.Console.CommonControls.Chrome
{
    public class LargeButtonChrome : SplitButtonChrome
    {
        static LargeButtonChrome()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(LargeButtonChrome), new FrameworkPropertyMetadata(typeof(LargeButtonChrome)));
        }
    }
}
