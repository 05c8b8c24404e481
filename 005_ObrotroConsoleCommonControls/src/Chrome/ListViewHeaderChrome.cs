/*
 * Column header chrome that adds a sort state and a divider flag to the button chrome states.
 */
using System.Windows;

namespace Obrotro.Console.CommonControls.Chrome
{
    public class ListViewHeaderChrome : ButtonChromeBase
    {
        /// <summary>
        /// Defaults to Unsorted. It has no change callback, so a sort change does not call
        /// UpdateStates the way the inherited Render* flags do.
        /// </summary>
        public static readonly DependencyProperty RenderSortStateProperty =
            DependencyProperty.Register(
                "RenderSortState",
                typeof(SortState),
                typeof(ListViewHeaderChrome),
                new UIPropertyMetadata(SortState.Unsorted));

        /// <summary>
        /// Defaults to true, so the divider flag is on unless a header turns it off.
        /// </summary>
        public static readonly DependencyProperty RenderDividerProperty =
            DependencyProperty.Register(
                "RenderDivider",
                typeof(bool),
                typeof(ListViewHeaderChrome),
                new UIPropertyMetadata(true));

        static ListViewHeaderChrome()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ListViewHeaderChrome), new FrameworkPropertyMetadata(typeof(ListViewHeaderChrome)));
        }

        public SortState RenderSortState
        {
            get { return (SortState)GetValue(RenderSortStateProperty); }
            set { SetValue(RenderSortStateProperty, value); }
        }

        public bool RenderDivider
        {
            get { return (bool)GetValue(RenderDividerProperty); }
            set { SetValue(RenderDividerProperty, value); }
        }
    }
}
