/*
 * A divider control with no behaviour of its own: its look comes from a default style keyed to
 * this type, and its only state is an Orientation dependency property, Horizontal unless set, that
 * the style can bind to or trigger on.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls
{
    public class SlabButtonDividerControl : Control
    {
        public static readonly DependencyProperty OrientationProperty
            = DependencyProperty.Register(
                "Orientation",
                typeof (Orientation),
                typeof (SlabButtonDividerControl),
                new UIPropertyMetadata(Orientation.Horizontal));


        static SlabButtonDividerControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (SlabButtonDividerControl),
                                                     new FrameworkPropertyMetadata(typeof (SlabButtonDividerControl)));
        }

        public Orientation Orientation
        {
            get { return (Orientation) GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }
    }
}
