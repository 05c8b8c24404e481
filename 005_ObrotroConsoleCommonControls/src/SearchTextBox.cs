/*
 * A lookless search field whose template supplies the real editing box. The control holds the
 * text, help text, read-only and show-cancel flags, and two commands, all for the template to bind
 * to. Pressing Enter runs SearchCommand, and focus that reaches the control is passed on to the
 * template part named PART_InfoBox. Nothing in this class reads HelpText, IsReadOnly, ShowCancel
 * or CancelCommand.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Obrotro.Console.CommonControls
{

    /// <summary>
    /// Interaction logic for custom control
    /// </summary>
    public class SearchTextBox : Control
    {

        #region -- Dependency Properties Declaration --
        public static readonly DependencyProperty SearchCommandProperty =
            DependencyProperty.Register("SearchCommand", typeof(ICommand), typeof(SearchTextBox), new UIPropertyMetadata(null));
        public ICommand SearchCommand
        {
            get { return (ICommand)GetValue(SearchCommandProperty); }
            set { SetValue(SearchCommandProperty, value); }
        }

        /// <summary>
        /// Two-way by default, so a plain binding on Text writes typed text back to its source
        /// without stating the mode; the default is an empty string rather than null.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(SearchTextBox),
                                            new FrameworkPropertyMetadata(String.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
                                            );
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly DependencyProperty HelpTextProperty =
            DependencyProperty.Register("HelpText", typeof(string), typeof(SearchTextBox), new UIPropertyMetadata(string.Empty));
        public string HelpText
        {
            get { return (string)GetValue(HelpTextProperty); }
            set { SetValue(HelpTextProperty, value); }
        }

        public static readonly DependencyProperty CancelCommandProperty =
            DependencyProperty.Register("CancelCommand", typeof(ICommand), typeof(SearchTextBox), new UIPropertyMetadata(null));
        public ICommand CancelCommand
        {
            get { return (ICommand)GetValue(CancelCommandProperty); }
            set { SetValue(CancelCommandProperty, value); }
        }

        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(SearchTextBox), new UIPropertyMetadata(false));
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public static readonly DependencyProperty ShowCancelProperty =
            DependencyProperty.Register("ShowCancel", typeof(bool), typeof(SearchTextBox), new UIPropertyMetadata(false));
        public bool ShowCancel
        {
            get { return (bool)GetValue(ShowCancelProperty); }
            set { SetValue(ShowCancelProperty, value); }
        }

        #endregion


        #region -- Constructors --

        public SearchTextBox()
        {
            // Listening to the preview phase of KeyUp lets the control see Enter before elements
            // inside its template handle the key.
            this.PreviewKeyUp += new KeyEventHandler(SearchTextBoxPreviewKeyUp);
        }

        void SearchTextBoxPreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Execute gets a null parameter. The key is marked handled only when a search command
            // exists, so with no command Enter keeps travelling as usual.
            if (e.Key == Key.Enter && SearchCommand != null)
            {
                SearchCommand.Execute(null);
                e.Handled = true;
            }
        }

        static SearchTextBox()
        {
            // This OverrideMetadata call tells the system that this element wants to provide a style that is different than its base class.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SearchTextBox), new FrameworkPropertyMetadata(typeof(SearchTextBox)));
        }

        #endregion

        #region -- Event Handlers --

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Attached after the template is applied because the handler looks up a part of that
            // template.
            GotFocus += SearchTextBoxGotFocus;
        }

        private void SearchTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            // GotFocus is a routed event, so this also runs when an inner element gains focus. If
            // the template has no PART_InfoBox, or that part is not an InfoTextBox, focus stays
            // where it is.
            var _part_infoBox = Template.FindName("PART_InfoBox", this) as InfoTextBox;
            if (_part_infoBox != null)
            {
                _part_infoBox.Focus();
            }
        }
        #endregion
    }
}
