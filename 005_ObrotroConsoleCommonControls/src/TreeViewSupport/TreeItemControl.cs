/*
 * A WPF control for a single tree row, whose displayed parts (text, description, icon, check
 * command, info marker and tooltip) are dependency properties that templates, styles and bindings
 * can set. Each CLR property only wraps GetValue and SetValue on its registered field, so values
 * set through bindings or styles skip the wrappers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Obrotro.Console.CommonControls.TreeViewSupport
{
    public class TreeItemControl : Control
    {
        public TreeItemControl()
            : base()
        {
            // Keeps the control itself out of keyboard focus; focusable elements inside its
            // template are not affected by this.
            this.Focusable = false;
        }
        
        /// <summary>
        /// Typed as object so any content, not only a string, can be supplied.
        /// </summary>
        public object Text
        {
            get { return (object)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public object TextDescription
        {
            get { return (object)GetValue(TextDescriptionProperty); }
            set { SetValue(TextDescriptionProperty, value); }
        }

        public object Icon
        {
            get { return (object)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// Defaults to null, so the control carries no command until one is assigned or bound.
        /// </summary>
        public ICommand ChangeCheckBoxCommand
        {
            get { return (ICommand)GetValue(ChangeCheckBoxCommandProperty); }
            set { SetValue(ChangeCheckBoxCommandProperty, value); }
        }
        
        /// <summary>
        /// Defaults to Collapsed, so the info part stays hidden unless a value is set.
        /// </summary>
        public Visibility InfoVisibility
        {
            get { return (Visibility)GetValue(InfoVisibilityProperty); }
            set { SetValue(InfoVisibilityProperty, value); }
        }

        public object InfoTooltip
        {
            get { return (object)GetValue(InfoTooltipProperty); }
            set { SetValue(InfoTooltipProperty, value); }
        }
        
        /// <summary>
        /// The registered name must match the CLR wrapper's name for XAML and bindings to resolve
        /// it.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(object), typeof(TreeItemControl), new UIPropertyMetadata(null));

        public static readonly DependencyProperty TextDescriptionProperty =
            DependencyProperty.Register("TextDescription", typeof(object), typeof(TreeItemControl), new UIPropertyMetadata(null));

        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(object), typeof(TreeItemControl), new UIPropertyMetadata(null));

        public static readonly DependencyProperty ChangeCheckBoxCommandProperty =
            DependencyProperty.Register("ChangeCheckBoxCommand", typeof(ICommand), typeof(TreeItemControl), new UIPropertyMetadata(null));

        /// <summary>
        /// Visibility is a value type, so its default must be a Visibility value; a null default
        /// would not be accepted at registration.
        /// </summary>
        public static readonly DependencyProperty InfoVisibilityProperty =
            DependencyProperty.Register("InfoVisibility", typeof(Visibility), typeof(TreeItemControl), new UIPropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty InfoTooltipProperty =
            DependencyProperty.Register("InfoTooltip", typeof(object), typeof(TreeItemControl), new UIPropertyMetadata(null));

    }
}
