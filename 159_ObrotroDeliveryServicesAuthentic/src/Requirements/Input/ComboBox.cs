namespace Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements.Input
{
    using System.Collections.Generic;
    using System.Text;

    using Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements;

    /// <summary>
    /// Defines the implementation of a combo box element of a tempate for template. A combo box is a drop down menu
    /// wherby a user can select one entry from the drop down menu. Each element in a combo box must have a defined
    /// display and the value the display maps to.
    /// </summary>
    public static class ComboBox
    {
        /// <summary>
        /// The combo box element start XML.
        /// </summary>
        private const string ComboBoxStart = @"          <ComboBox>";

        /// <summary>
        /// The combo box element end XML.
        /// </summary>
        private const string ComboBoxEnd = @"          </ComboBox>";

        /// <summary>
        /// Renders a ComboBox element when rendering a template.
        /// </summary>
        /// <param name="displayValues">The items to display in the drop down list</param>
        /// <param name="initialSelection">The display member to initially select.</param>
        /// <param name="assistiveText">Text that gives the user some context on what the purpose of the dropb down list drop down list.</param>
        /// <returns>The dropdown list Xml.</returns>
        public static string Render(IDictionary<string, string> displayValues, string initialSelection, string assistiveText)
        {
            // Unlike MultiComboBox, no check is made here for empty display values; that is left
            // to SelectOne.
            var builder = new StringBuilder();
            builder.AppendLine(Constants.InputStart);

            // Optionally render the assistive text element.
            if (!string.IsNullOrEmpty(assistiveText))
            {
                builder.AppendLine(string.Format(Constants.AssistiveTextFormat, assistiveText));
            }

            // Assistive text, when present, comes before the ComboBox element inside the input.
            builder.AppendLine(ComboBoxStart);

            // Render the drop down list items
            SelectOne.Render(builder, displayValues, initialSelection);

            builder.AppendLine(ComboBoxEnd);
            builder.Append(Constants.InputEnd);
            return builder.ToString();
        }
    }
}
