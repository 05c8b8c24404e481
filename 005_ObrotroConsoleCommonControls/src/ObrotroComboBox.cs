using System;
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls
{
    /// <summary>
    /// Provides a way for developers to create white Combo Box control
    /// </summary>
    public class ObrotroComboBox : ComboBox
    {
        #region Public Dependency Properties
        /// <summary>
        /// Dependency Property to store the type of Combo Box
        /// </summary>
        public static readonly DependencyProperty ComboBoxTypeProperty =
            DependencyProperty.Register("ComboBoxType", typeof(ComboBoxType), typeof(ObrotroComboBox),
            new UIPropertyMetadata(ComboBoxType.Normal));
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the type of the ObrotroComboBox
        /// </summary>
        public ComboBoxType ComboBoxType
        {
            // The value defaults to ComboBoxType.Normal when nothing is set. There is no change
            // callback, so nothing in this class reacts when the value changes.
            get { return (ComboBoxType)GetValue(ComboBoxTypeProperty); }
            set { SetValue(ComboBoxTypeProperty, value); }
        }
        #endregion

    }
}
