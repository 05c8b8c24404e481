/*
 * Another SplitButtonChrome subclass whose only code sets a default style keyed by its own type.
 */
using System.Windows;

namespace Obrotro.Console.CommonControls.Chrome
{
    public class LargeSlabButtonChrome : SplitButtonChrome
    {
        static LargeSlabButtonChrome()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(LargeSlabButtonChrome), new FrameworkPropertyMetadata(typeof(LargeSlabButtonChrome)));
        }
    }
}
