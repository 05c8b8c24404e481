/*
 * A custom control with no members of its own, which overrides its default style key so that WPF
 * applies the style keyed by this type.
 */
namespace Obrotro.DeliveryServices.Admin.Presentation.DetailsTabs
{
    using System.Windows;
    using System.Windows.Controls;

    using Obrotro.DeliveryServices.Admin.Presentation.DetailsTabs.Controls;


    public class KeyValueListTabControl : Control
    {
        static KeyValueListTabControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(KeyValueListTabControl), new FrameworkPropertyMetadata(typeof(KeyValueListTabControl)));
        }
    }
}
