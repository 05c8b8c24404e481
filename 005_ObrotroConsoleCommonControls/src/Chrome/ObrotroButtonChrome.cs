/*
 * Button chrome that carries three extra settings on top of the shared state handling: a button
 * type, an access key flag and a visual style. None of them reruns UpdateStates when changed.
 */
using System.Windows;

namespace Obrotro.Console.CommonControls.Chrome
{
    public class ObrotroButtonChrome : ButtonChromeBase
    {
        /// <summary>
        /// Defaults to ButtonType.Button; like the other two properties here, it has no change
        /// callback.
        /// </summary>
        public static readonly DependencyProperty ButtonTypeProperty =
            DependencyProperty.Register(
                "ButtonType",
                typeof(ButtonType),
                typeof(ObrotroButtonChrome),
                new UIPropertyMetadata(ButtonType.Button));

        /// <summary>
        /// Registered with PropertyMetadata rather than UIPropertyMetadata, and defaults to false.
        /// </summary>
        public static readonly DependencyProperty RecognizesAccessKeyProperty =
            DependencyProperty.Register(
                "RecognizesAccessKey",
                typeof(bool),
                typeof(ObrotroButtonChrome),
                new PropertyMetadata(false));

        /// <summary>
        /// Defaults to Light. This is the same VisualStyle type that TextColorConverter reads to
        /// choose between dark and light text brushes.
        /// </summary>
        public static readonly DependencyProperty VisualStyleProperty =
            DependencyProperty.Register(
                "VisualStyle",
                typeof(VisualStyle),
                typeof(ObrotroButtonChrome),
                new UIPropertyMetadata(VisualStyle.Light));

        static ObrotroButtonChrome()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ObrotroButtonChrome), new FrameworkPropertyMetadata(typeof(ObrotroButtonChrome)));
        }

        public ButtonType ButtonType
        {
            get { return (ButtonType)GetValue(ButtonTypeProperty); }
            set { SetValue(ButtonTypeProperty, value); }
        }

        public bool RecognizesAccessKey
        {
            get { return (bool)GetValue(RecognizesAccessKeyProperty); }
            set { SetValue(RecognizesAccessKeyProperty, value); }
        }

        public VisualStyle VisualStyle
        {
            get { return (VisualStyle)GetValue(VisualStyleProperty); }
            set { SetValue(VisualStyleProperty, value); }
        }
    }
}
