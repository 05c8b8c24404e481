/*
 * A Button with its own default style key and an attached ButtonType property, Left by default,
 * that marks where the button sits in a joined row. Because the property is attached it can be set
 * on any DependencyObject; SplitButtonContainer writes it onto each of its items according to
 * position.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls
{
    public class SplitButton : Button
    {
        public static readonly DependencyProperty ButtonTypeProperty;

        static SplitButton()
        {
            ButtonTypeProperty = DependencyProperty.RegisterAttached("ButtonType",
                                                                     typeof (Chrome.SplitButtonType),
                                                                     typeof (SplitButton),
                                                                     new UIPropertyMetadata(
                                                                         Chrome.SplitButtonType.Left));
            DefaultStyleKeyProperty.OverrideMetadata(typeof (SplitButton),
                                                     new FrameworkPropertyMetadata(typeof (SplitButton)));
        }

        public static Chrome.SplitButtonType GetButtonType(DependencyObject obj)
        {
            return (Chrome.SplitButtonType)obj.GetValue(ButtonTypeProperty);
        }

        public static void SetButtonType(DependencyObject obj, Chrome.SplitButtonType value)
        {
            obj.SetValue(ButtonTypeProperty, value);
        }
    }
}
