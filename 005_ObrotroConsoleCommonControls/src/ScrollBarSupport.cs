/*
 * Declares two boolean attached properties, BothScrollBarsVisible and HasRoundedCorners, that only
 * store flags: there are no change callbacks, so their effect lies wholly in the styles or code
 * that read them through the Get methods. Both default to false and are inheritable, so a value
 * set once on a container is seen by its descendants.
 */
using System.Windows;

namespace Obrotro.Console.CommonControls
{
    public static class ScrollBarSupport
    {
        /// <summary>
        /// Inherits = true makes a descendant without its own value report the nearest ancestor's
        /// value, e.g. true set on a ScrollViewer reaches the scroll bars inside its template.
        /// </summary>
        public static readonly DependencyProperty BothScrollBarsVisibleProperty = DependencyProperty.RegisterAttached("BothScrollBarsVisible",
                                                                     typeof (bool),
                                                                     typeof (
                                                                         ScrollBarSupport),
                                                                     new FrameworkPropertyMetadata(false) { Inherits = true });

        /// <summary>
        /// Setting false explicitly on a nested element stops an inherited true from reaching its
        /// subtree.
        /// </summary>
        public static readonly DependencyProperty HasRoundedCornersProperty = DependencyProperty.RegisterAttached("HasRoundedCorners",
                                                                                                                    typeof (bool),
                                                                                                                    typeof (
                                                                                                                        ScrollBarSupport),
                                                                                                                    new FrameworkPropertyMetadata(
                                                                                                                        false) { Inherits = true });

        public static bool GetBothScrollBarsVisible(DependencyObject obj)
        {
            return (bool) obj.GetValue(BothScrollBarsVisibleProperty);
        }

        public static void SetBothScrollBarsVisible(DependencyObject obj, bool value)
        {
            obj.SetValue(BothScrollBarsVisibleProperty, value);
        }

        public static bool GetHasRoundedCorners(DependencyObject obj)
        {
            return (bool) obj.GetValue(HasRoundedCornersProperty);
        }

        public static void SetHasRoundedCorners(DependencyObject obj, bool value)
        {
            obj.SetValue(HasRoundedCornersProperty, value);
        }
    }
}
