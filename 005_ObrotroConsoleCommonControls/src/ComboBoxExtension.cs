using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls
{
    /// <summary>
    /// Extension to the combo box to provide HelpText
    /// </summary>
    public static class ComboBoxExtension
    {
        #region Public Dependency Properties
        /// <summary>
        /// Dependency property to hold the user help text.
        /// </summary>
        public static readonly DependencyProperty HelpTextProperty =
            DependencyProperty.RegisterAttached("HelpText", typeof(object), typeof(ComboBoxExtension),
            new UIPropertyMetadata(null));

        /// <summary>
        /// Dependency Property to hold the width mode of the drop down
        /// </summary>
        public static readonly DependencyProperty DropDownWidthModeProperty =
            DependencyProperty.RegisterAttached("DropDownWidthMode", typeof(DropDownWidthMode), typeof(ComboBoxExtension),
            new FrameworkPropertyMetadata(DropDownWidthMode.ParentWidth, FrameworkPropertyMetadataOptions.Inherits));
        #endregion

        #region Public methods

        #region Attached property accessors
        /// <summary>
        /// Gets the help text.
        /// </summary>
        /// <param name="obj">The dependency object.</param>
        public static object GetHelpText(DependencyObject obj)
        {
            // HelpText does not inherit. It must be set on each combo box itself and is null when
            // unset.
            return obj.GetValue(HelpTextProperty);
        }

        /// <summary>
        /// Sets the help text.
        /// </summary>
        /// <param name="obj">The dependency object.</param>
        /// <param name="value">The value.</param>
        public static void SetHelpText(DependencyObject obj, object value)
        {
            obj.SetValue(HelpTextProperty, value);
        }

        /// <summary>
        /// Sets the drop down width mode.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetDropDownWidthMode(DependencyObject element, DropDownWidthMode value)
        {
            // DropDownWidthMode inherits, so a value set on a container applies to every combo box
            // below it unless overridden. The default is ParentWidth.
            element.SetValue(DropDownWidthModeProperty, value);
        }

        /// <summary>
        /// Gets the drop down width mode.
        /// </summary>
        /// <param name="element">The element.</param>
        public static DropDownWidthMode GetDropDownWidthMode(DependencyObject element)
        {
            // The cast matches the registered type, so it holds for any value stored through
            // SetDropDownWidthMode.
            return (DropDownWidthMode)element.GetValue(DropDownWidthModeProperty);
        }
        #endregion
        #endregion
    }
}
