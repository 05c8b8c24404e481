/*
 * A Button subclass with no members; its distinct type lets styles target it separately.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    public class DownArrow : Button
    {
    }
}
