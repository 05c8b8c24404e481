/*
 * Content host for a combo box drop-down whose only setting is a ComboBoxStyle value, with its
 * default style keyed by its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls.Chrome
{
    public class ComboBoxDropDownChrome : ContentControl
    {
        /// <summary>
        /// Defaults to Light and has no change callback, so changing it runs no code here.
        /// </summary>
        public static readonly DependencyProperty ComboBoxStyleProperty =
            DependencyProperty.Register(
                "ComboBoxStyle",
                typeof(ComboBoxStyle),
                typeof(ComboBoxDropDownChrome),
                new UIPropertyMetadata(ComboBoxStyle.Light));

        static ComboBoxDropDownChrome()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ComboBoxDropDownChrome), new FrameworkPropertyMetadata(typeof(ComboBoxDropDownChrome)));
        }

        public ComboBoxStyle ComboBoxStyle
        {
            get { return (ComboBoxStyle)GetValue(ComboBoxStyleProperty); }
            set { SetValue(ComboBoxStyleProperty, value); }
        }
    }
}
