/*
 * A templated control that carries only a title, a message, an icon and a command as dependency
 * properties for its theme style to display; it has no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    public class ConsoleDisabledControl : Control
    {
        /// <summary>
        /// Title and Message default to empty strings rather than null, Icon defaults to
        /// Information, and Command defaults to null.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(ConsoleDisabledControl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(ConsoleDisabledControl), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(Icon), typeof(ConsoleDisabledControl), new PropertyMetadata(Icon.Information));
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(ConsoleDisabledControl), new PropertyMetadata(null));

        static ConsoleDisabledControl()
        {
            // Overriding the default style key makes the style keyed by this type supply the
            // template; without it the control would take Control's style, which has no template,
            // and show nothing.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ConsoleDisabledControl), new FrameworkPropertyMetadata(typeof(ConsoleDisabledControl)));
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public Icon Icon
        {
            get { return (Icon)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }
    }
}
