/*
 * Defines an attached ShowInset flag that any element can carry and pass down to its descendants.
 */
using System.Windows;

namespace Obrotro.Console.CommonControls.Chrome
{
    public static class ChromeProperties
    {
        /// <summary>
        /// Defaults to true and inherits, so setting it on a container applies to descendants that
        /// do not set their own value.
        /// </summary>
        public static readonly DependencyProperty ShowInsetProperty =
            DependencyProperty.RegisterAttached(
                "ShowInset",
                typeof(bool),
                typeof(ChromeProperties),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.Inherits));

        public static bool GetShowInset(DependencyObject obj)
        {
            return (bool)obj.GetValue(ShowInsetProperty);
        }

        public static void SetShowInset(DependencyObject obj, bool value)
        {
            obj.SetValue(ShowInsetProperty, value);
        }
    }
}
