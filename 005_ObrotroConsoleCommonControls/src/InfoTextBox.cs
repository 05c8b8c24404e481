using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls
{
    /// <summary>
    /// The console's text box; SearchTextBox hosts one as PART_InfoBox. Gives this type its own
    /// default style key.
    /// </summary>
    public class InfoTextBox : TextBox
    {
        static InfoTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InfoTextBox), new FrameworkPropertyMetadata(typeof(InfoTextBox)));
        }
    }
}
