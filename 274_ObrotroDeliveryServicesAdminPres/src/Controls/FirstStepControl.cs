/*
 * A templated control that holds a header plus the title, description, sub-description and command
 * of one button as dependency properties. The style found through its overridden default style key
 * lays these out, and the control has no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    public class FirstStepControl : Control
    {
        /// <summary>
        /// These metadata carry no default value, so each property starts at null, the default for
        /// reference types, until it is set or bound.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(FirstStepControl), new UIPropertyMetadata());
        public static readonly DependencyProperty ButtonTitleProperty = DependencyProperty.Register("ButtonTitle", typeof(string), typeof(FirstStepControl), new UIPropertyMetadata());
        public static readonly DependencyProperty ButtonDescriptionProperty = DependencyProperty.Register("ButtonDescription", typeof(string), typeof(FirstStepControl), new UIPropertyMetadata());
        public static readonly DependencyProperty ButtonSubDescriptionProperty = DependencyProperty.Register("ButtonSubDescription", typeof(string), typeof(FirstStepControl), new UIPropertyMetadata());
        /// <summary>
        /// The control never executes ButtonCommand itself; it only stores it.
        /// </summary>
        public static readonly DependencyProperty ButtonCommandProperty = DependencyProperty.Register("ButtonCommand", typeof(ICommand), typeof(FirstStepControl), new UIPropertyMetadata());

        static FirstStepControl()
        {
            // Without this override the control would use Control's style, which has no template,
            // and render nothing.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FirstStepControl), new FrameworkPropertyMetadata(typeof(FirstStepControl)));
        }

        /// <summary>
        /// The getters only cast the result of GetValue; bindings set these properties through the
        /// property system, not through these setters.
        /// </summary>
        public string Header
        {
            get { return ((string)GetValue(HeaderProperty)); }
            set { SetValue(HeaderProperty, value); }
        }

        public string ButtonTitle
        {
            get { return ((string)GetValue(ButtonTitleProperty)); }
            set { SetValue(ButtonTitleProperty, value); }
        }

        public string ButtonDescription
        {
            get { return ((string)GetValue(ButtonDescriptionProperty)); }
            set { SetValue(ButtonDescriptionProperty, value); }
        }

        public string ButtonSubDescription
        {
            get { return ((string)GetValue(ButtonSubDescriptionProperty)); }
            set { SetValue(ButtonSubDescriptionProperty, value); }
        }

        public ICommand ButtonCommand
        {
            get { return (ICommand)GetValue(ButtonCommandProperty); }
            set { SetValue(ButtonCommandProperty, value); }
        }
    }
}
