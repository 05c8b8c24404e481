using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls
{
    /// <summary>
    /// Provides a way for developers to create white User Controls
    /// </summary>
    public class ObrotroUserControl : UserControl
    {
        /// <summary>
        /// Measures the size in layout required for child elements and determines a size for the <see cref="T:System.Windows.FrameworkElement"/>-derived class.
        /// </summary>
        /// <param name="constraint">The available size that parent can give the child. The child can decide to return a different size.</param>
        /// <returns>The size that this object determines it needs during layout, based on its calculations of child object allotted sizes.</returns>
        protected override Size MeasureOverride(Size constraint)
        {
            // Only the height is adjusted afterwards. The width stays as the base measured it.
            Size result = base.MeasureOverride(constraint);

            // If child says it can go as big or small as it likes but it's a vertical stretch then we want to limit it to the parent size.
            // So that the view rendering will snap to pixel boundaries.
            if (VerticalAlignment == VerticalAlignment.Stretch)
            {
                // With Stretch, the control reports the full available height rather than its
                // content's height.
                result.Height = constraint.Height;
                // Example: an available height of 300.6 becomes 300 when SnapsToDevicePixels is
                // set, and stays 300.6 otherwise.
                if (SnapsToDevicePixels)
                {
                    // We're not adding the border rendering pixels here as this is the size of the Control. So when drawing is done in MeasureOvveride of 
                    // the parent the border will be added and take the snap into account.
                    result.Height = System.Math.Floor(result.Height);
                }
            }

            return result;
        }
    }
}
