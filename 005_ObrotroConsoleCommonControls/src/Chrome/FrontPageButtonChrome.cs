/*
 * Button chrome that adds nothing to ButtonChromeBase beyond a default style keyed by its own
 * type.
 */
using System.Windows;

namespace Obrotro.Console.CommonControls.Chrome
{
    public class FrontPageButtonChrome : ButtonChromeBase
    {
        static FrontPageButtonChrome()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(FrontPageButtonChrome), new FrameworkPropertyMetadata(typeof(FrontPageButtonChrome)));
        }
    }
}
