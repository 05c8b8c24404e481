using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    /// <summary>
    /// The move-up button of a list, the counterpart of <see cref="DownArrow"/>.
    /// </summary>
    public class UpArrow : Button
    {
    }
}
