using System.Windows;
namespace Obrotro.Console.CommonControls.Text
{
    /// <summary>
    /// Text area of the console which can be used to centrally manage text. This
    /// class does not intend to be a general solution for styling text. Its purpose
    /// is to describe the usage of text in the Obrotro System.
    /// 
    /// A text style described by a ObrotroTextBlock consists of:
    /// 
    /// - Font size
    /// - Font weight
    /// - Color
    /// - Line height
    /// 
    /// Short name           Size       Weight    Color  Line height
    /// Base                 12pt       Medium    1      1
    /// PageTitle            18pt       Light     1      1
    /// PageSubTitle         16pt       Medium    2      1
    /// TestOnly             14pt       Medium    1      1
    /// ErrorMessageTitle    16pt       Bold      3      1
    /// </summary>
    public partial class ObrotroTextBlock
    {
        /// <summary>
        /// Provides the ability to apply one of the styles defined by <see cref="ObrotroTextStyle"/>.
        /// </summary>
        public static readonly DependencyProperty TextStyleProperty = DependencyProperty.RegisterAttached(TextStyleTag,
            typeof(ObrotroTextStyle), typeof(ObrotroTextBlock), new FrameworkPropertyMetadata(ObrotroTextStyle.Base, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Provides the ability to apply a <see cref="ObrotroTextColor"/> color to text
        /// </summary>
        public static readonly DependencyProperty ObrotroTextColorProperty = DependencyProperty.RegisterAttached
            ("ObrotroTextColor", typeof(ObrotroTextColor), typeof(ObrotroTextBlock), new UIPropertyMetadata(ObrotroTextColor.Base));


        /// <summary>
        /// Gets the text style.
        /// </summary>
        /// <param name="obj">The OBJ.</param>
        /// <returns></returns>
        public static ObrotroTextStyle GetTextStyle(DependencyObject obj)
        {
            // The attached property is registered under the name in TextStyleTag, "TextStyle", so
            // this accessor pair must keep the names GetTextStyle and SetTextStyle for XAML to
            // find it. An element without its own value returns its ancestor's style, or Base.
            return (ObrotroTextStyle)obj.GetValue(TextStyleProperty);
        }

        /// <summary>
        /// Sets the text style.
        /// </summary>
        /// <param name="obj">The OBJ.</param>
        /// <param name="value">The value.</param>
        public static void SetTextStyle(DependencyObject obj, ObrotroTextStyle value)
        {
            // Setting it on the block or on a span carries down to every nested inline without its
            // own value, because the metadata has Inherits.
            obj.SetValue(TextStyleProperty, value);
        }

        /// <summary>
        /// Gets the obrotro text color.
        /// </summary>
        /// <param name="obj">The OBJ.</param>
        /// <returns></returns>
        public static ObrotroTextColor GetObrotroTextColor(DependencyObject obj)
        {
            // Colour does not inherit: an element without its own value returns
            // ObrotroTextColor.Base whatever its parent has.
            return (ObrotroTextColor)obj.GetValue(ObrotroTextColorProperty);
        }

        /// <summary>
        /// Sets the obrotro text color.
        /// </summary>
        /// <param name="obj">The OBJ.</param>
        /// <param name="value">The value.</param>
        public static void SetObrotroTextColor(DependencyObject obj, ObrotroTextColor value)
        {
            // The accessor names must match the registered name ObrotroTextColor for XAML to use
            // it as an attached property.
            obj.SetValue(ObrotroTextColorProperty, value);
        }
    }
}
