/*
 * A toggle button that opens its ContextMenu when clicked, anchored to itself at the chosen
 * placement, which is Bottom by default.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    public class DropDownMenu : ToggleButton
    {
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register("Image", typeof (Brush),
                                        typeof (DropDownMenu), new PropertyMetadata(null));

        public static readonly DependencyProperty PlacementProperty =
            DependencyProperty.Register("Placement", typeof (PlacementMode),
                                        typeof (DropDownMenu),
                                        new PropertyMetadata(PlacementMode.Bottom));

        public static readonly DependencyProperty DropDownProperty =
            DependencyProperty.Register("DropDown", typeof (ContextMenu),
                                        typeof (DropDownMenu),
                                        new UIPropertyMetadata());

        public Brush Image
        {
            get { return (Brush) GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        public PlacementMode Placement
        {
            get { return (PlacementMode) GetValue(PlacementProperty); }
            set { SetValue(PlacementProperty, value); }
        }

        public ContextMenu DropDown
        {
            get { return (ContextMenu) GetValue(DropDownProperty); }
            set { SetValue(DropDownProperty, value); }
        }

        /// <summary>
        /// The override does not call the base, so a click neither toggles IsChecked, nor raises
        /// the Click event, nor runs a bound Command; it only opens the menu.
        /// </summary>
        protected override void OnClick()
        {
            // With no DropDown set, a click does nothing.
            if (DropDown == null) return;

            // Target and placement are reassigned on every click, so a changed Placement applies
            // the next time the menu opens and the menu is always positioned against this button.
            DropDown.PlacementTarget = this;
            DropDown.Placement = Placement;
            DropDown.IsOpen = true;
        }
    }
}
