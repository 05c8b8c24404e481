using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;

namespace Obrotro.DeliveryServices.Admin.Stores.Controls.UserFarmMapping
{
    /// <summary>
    /// A view model for an assigned delivery controller.
    /// </summary>
    public class AssignedControllerViewModel
    {
        /// <summary>
        /// The assigned controller.
        /// </summary>
        public FarmViewModel Controller { get; set; }

        /// <summary>
        /// Whether the controller is aggregated.
        /// </summary>
        public bool IsAggregated { get; set; }

        /// <summary>
        /// The text to show to the user as to whether the controller is aggregated or not.
        /// </summary>
        public string Aggregated
        {
            // Display text comes from resources, chosen by IsAggregated.
            get { return IsAggregated ? Resources.AssignControllersControl_AggregatedYes_Text : Resources.AssignControllersControl_AggregatedNo_Text; }
        }

        /// <summary>
        /// The description of the controller.
        /// </summary>
        public string Description { get { return Controller.Platform.Description; } }

        /// <summary>
        /// String representation of this object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Gives an empty string, never null, when no controller or no name is set.
            return Controller == null || Controller.Name == null ? "" : Controller.Name;
        }
    }
}
