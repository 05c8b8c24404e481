using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Obrotro.Console.CommonControls.ListControls;

namespace Obrotro.Console.CommonControls
{
    /// <summary>
    /// This class is used for handling grid rows
    /// </summary>
    public class ObrotroGridViewRowPresenter : GridViewRowPresenter
    {
        #region Variables
        /// <summary>
        /// Holds the dependency properties that will be forwarded from a list view down to each list view's cell element.
        /// </summary>
        private static readonly DependencyProperty[] PropertiesToForward = new DependencyProperty[]
        {
            TextElement.ForegroundProperty,
            TextElement.FontFamilyProperty,
            TextElement.FontSizeProperty,
            TextElement.FontStretchProperty,
            TextElement.FontStyleProperty,
            TextElement.FontWeightProperty,
        };
        #endregion

        #region Functions  
        /// <summary>
        /// Perform additional processing when the visual child changes.
        /// </summary>
        /// <param name="visualAdded">The visual child added.</param>
        /// <param name="visualRemoved">The visual child recently removed.</param>
        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            // Only FrameworkElements receive margins and forwarded text properties. Other visuals
            // go straight to the base.
            FrameworkElement fwe = visualAdded as FrameworkElement;

            if (fwe != null)
            {
                SetDefaults(fwe);
                // The six TextElement properties in PropertiesToForward go from this row presenter
                // to the cell, so cells follow the row's foreground and font.
                WpfExtensions.AddPropertyForwarders(fwe, this, PropertiesToForward);
            }

            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
        }

        /// <summary>
        /// Sets the margin support to all elements that are added to this row based on the column that they are added to.
        /// </summary>
        private void SetDefaults(FrameworkElement fwe)
        {
            // The cell's position among this presenter's direct visual children is used as its
            // column index. This holds only while there is one child per column, in column order.
            int itemIndex = GetItemIndex(fwe);

            // The value is -1 when fwe is not a direct visual child. No margin or text settings
            // are applied in that case.
            if (itemIndex == -1)
            {
                return;
            }

            GridViewColumn column = this.Columns[itemIndex];

            // The column's margin wins. The row presenter's margin is used only when the column's
            // equals NullThickness.
            Thickness margin = GridViewExtensions.GetCellMargins(column);

            //use the margin of the row presenter if the column has no cell margin set
            if (margin == GridViewExtensions.NullThickness)
            {     
                margin = GridViewExtensions.GetCellMargins(this);
            }

            //if we have a margin let's set it
            if (margin != GridViewExtensions.NullThickness)
            {
                // If both levels equal NullThickness, the cell keeps whatever Margin it already
                // had.
                fwe.Margin = margin;
            }

            TextBlock tb = fwe as TextBlock;

            //If we have a display member binding let's apply text properties to that TextBlock
            if (column.DisplayMemberBinding != null && tb != null)
            {
                // Alignment, trimming and wrapping apply only to cells generated from
                // DisplayMemberBinding, which are TextBlocks. Cells from a CellTemplate keep their
                // own settings.
                tb.TextAlignment = GridViewExtensions.GetTextAlignment(column); 
                tb.TextTrimming = GridViewExtensions.GetTextTrimming(column);
                tb.TextWrapping = GridViewExtensions.GetTextWrapping(column);
                
            }
        }
        /// <summary>
        /// Gets the index of the item.
        /// </summary>
        private int GetItemIndex(FrameworkElement fwe)
        {
            // Get the number of elements in this row's visual tree.
            int children = VisualTreeHelper.GetChildrenCount(this);

            // Iterate over the direct child elements of the visual tree.
            for (int x = 0; x < children; x++)
            {
                // This is a reference comparison against the added element itself.
                DependencyObject child = VisualTreeHelper.GetChild(this, x);

                // If we find the same instance in the visual tree...
                if (fwe == child)
                {
                    // We found the index of the item, return it...
                    return x;
                }
            }

            // else we did not find the closest parent...
            return -1;
        }

        #endregion
    }
}
