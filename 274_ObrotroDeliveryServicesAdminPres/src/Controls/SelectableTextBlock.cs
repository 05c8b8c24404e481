using System.Windows;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    /// <summary>
    /// Read-only text the user can select and copy (a borderless, read-only text box).
    /// </summary>
    public class SelectableTextBlock : TextBox
    {
        public SelectableTextBlock()
        {
            IsReadOnly = true;
            BorderThickness = new Thickness(0);
            Background = null;
            TextWrapping = TextWrapping.Wrap;
        }
    }
}
