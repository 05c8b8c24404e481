/*
 * A custom control for multi-column detail tabs, whose appearance comes from the default style
 * registered for its own type.
 */
namespace Obrotro.DeliveryServices.Admin.Presentation.DetailsTabs
{
    using System.Windows;
    using System.Windows.Controls;

    using Controls;

    public class MulticolumnDetailsTabControl : Control
    {
        static MulticolumnDetailsTabControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MulticolumnDetailsTabControl), new FrameworkPropertyMetadata(typeof(MulticolumnDetailsTabControl)));
        }
    }
}
