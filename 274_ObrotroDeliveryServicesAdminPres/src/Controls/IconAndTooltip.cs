using System.Windows;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    /// <summary>
    /// A status icon whose explanation is its tool tip (the information mark beside a setting).
    /// </summary>
    public class IconAndTooltip : Control
    {
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(Icon), typeof(IconAndTooltip), new PropertyMetadata(Icon.Information));

        static IconAndTooltip()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IconAndTooltip), new FrameworkPropertyMetadata(typeof(IconAndTooltip)));
        }

        public Icon Icon
        {
            get { return (Icon)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }
    }
}
