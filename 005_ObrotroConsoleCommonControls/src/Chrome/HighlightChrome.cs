/*
 * Button chrome that adds a SelectionStyle choice to the shared state handling of
 * ButtonChromeBase.
 */
using System.Windows;

namespace Obrotro.Console.CommonControls.Chrome
{
    public class HighlightChrome : ButtonChromeBase
    {
        /// <summary>
        /// Defaults to Graduated. Unlike the Render* flags, it has no change callback, so changing
        /// it does not rerun UpdateStates.
        /// </summary>
        public static readonly DependencyProperty SelectionStyleProperty =
            DependencyProperty.Register(
                "SelectionStyle",
                typeof(SelectionStyle),
                typeof(HighlightChrome),
                new UIPropertyMetadata(SelectionStyle.Graduated));

        static HighlightChrome()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(HighlightChrome), new FrameworkPropertyMetadata(typeof(HighlightChrome)));
        }

        public SelectionStyle SelectionStyle
        {
            get { return (SelectionStyle)GetValue(SelectionStyleProperty); }
            set { SetValue(SelectionStyleProperty, value); }
        }
    }
}
