/*
 * Concrete check box chrome; its static constructor only makes the theme style keyed by this type
 * apply.
 */
using System.Windows;

namespace Obrotro.Console.CommonControls.Chrome
{
    public class CheckBoxChrome : CheckBoxChromeBase
    {
        static CheckBoxChrome()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(CheckBoxChrome), new FrameworkPropertyMetadata(typeof(CheckBoxChrome)));
        }
    }
}
