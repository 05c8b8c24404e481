using System.Windows;

namespace Obrotro.Console.CommonControls.Chrome
{
    /// <summary>
    /// Button chrome for one segment of a split group. Gives this type its own default style key.
    /// </summary>
    public class SplitButtonChrome : ButtonChromeBase
    {
        static SplitButtonChrome()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(SplitButtonChrome), new FrameworkPropertyMetadata(typeof(SplitButtonChrome)));
        }
    }
}
