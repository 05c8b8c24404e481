/*
 * A repeat button with its own default style key and an attached ButtonType property, Left by
 * default, that a style can read to draw the button as one piece of a joined group. The static Get
 * and Set pair lets XAML set the value on any element.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Obrotro.Console.CommonControls
{
    public class RepeatSplitButton : RepeatButton
    {
        public static readonly DependencyProperty ButtonTypeProperty;
        
        
        static RepeatSplitButton()
        {
            ButtonTypeProperty = DependencyProperty.RegisterAttached("ButtonType",
                                                                     typeof (Chrome.SplitButtonType),
                                                                     typeof (RepeatSplitButton),
                                                                     new UIPropertyMetadata(
                                                                         Chrome.SplitButtonType.Left));
            // Without this override the control keeps the RepeatButton style; pointing the key at
            // this type lets a theme style for RepeatSplitButton apply.
            DefaultStyleKeyProperty.OverrideMetadata(typeof (RepeatSplitButton),
                                                     new FrameworkPropertyMetadata(typeof (RepeatSplitButton)));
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
