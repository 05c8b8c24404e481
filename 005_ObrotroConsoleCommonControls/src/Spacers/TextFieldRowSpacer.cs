using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls.Spacers
{
    /// <summary>
    /// One row of a form: a header above its text field, spaced as the console's fields are.
    /// </summary>
    public class TextFieldRowSpacer : HeaderedContentControl
    {
        public TextFieldRowSpacer()
        {
            Margin = new Thickness(0, 0, 0, 8);
        }

        /// <summary>The row's text field (the control's content).</summary>
        public object TextFieldContents
        {
            get { return Content; }
            set { Content = value; }
        }
    }
}
