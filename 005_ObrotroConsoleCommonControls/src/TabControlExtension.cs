/*
 * Declares one boolean attached property, DisableIndent, false by default and with no change
 * callback, so it only carries a flag for styles or code that read it through GetDisableIndent.
 */
using System.Windows;

namespace Obrotro.Console.CommonControls
{
    public static class TabControlExtension
    {
        #region Fields (1) 

        public static readonly DependencyProperty DisableIndentProperty =
            DependencyProperty.RegisterAttached("DisableIndent", typeof (bool), typeof (TabControlExtension),
                                                new UIPropertyMetadata(false));

        #endregion Fields 

        #region Methods (2) 

        // Public Methods (2) 

        public static bool GetDisableIndent(DependencyObject obj)
        {
            return (bool) obj.GetValue(DisableIndentProperty);
        }

        public static void SetDisableIndent(DependencyObject obj, bool value)
        {
            obj.SetValue(DisableIndentProperty, value);
        }

        #endregion Methods 
    }
}
