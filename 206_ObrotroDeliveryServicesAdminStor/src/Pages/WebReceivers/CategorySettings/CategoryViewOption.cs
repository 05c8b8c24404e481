namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.CategorySettings
{
    /// <summary>
    /// Describes the options available in the category view control
    /// </summary>
    public class CategoryViewOption
    {
        /// <summary>
        /// Title of the option
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// Descriptive text
        /// </summary>
        public string InfoText { get; set; }

        /// <summary>
        /// Indicates whether choosing the option sets the collapsed state to true
        /// </summary>
        public bool RepresentsState { get; set; }
    }
}
