namespace Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements
{
    using System.Text;

    using Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements.Input;

    /// <summary>
    /// Describes a prompt for a piece of data from the user with the option of a label, plus a textbox with placeholder text and
    /// a constraint or regular expression to validate the string entered in the textbox.
    /// </summary>
    public class TextBoxRequirement
    {
        /// <summary>
        /// Renders a RequirementType.TextBox requirement for gathering a string of free format text from the user.
        /// </summary>
        /// <param name="id">The id of the Requirement since there may be multiple requirements returned from the service.</param>
        /// <param name="saveId">The save id of the Requirement so it can be recovered and persisted to the user account
        /// since there may be multiple requirements returned from the service.</param>
        /// <param name="credentialType">The type of the credential gathered by the text box.</param>
        /// <param name="labelText">The label containing the text to show the user explaining why the prompt was triggered.</param>
        /// <param name="labelType">The type of the label, used to style and characterise the label.</param>
        /// <param name="assistiveText">Text that gives the user some context on what the purpose of the free format text is.</param>
        /// <param name="initialText">The initial text to display in the text box.</param>
        /// <param name="constraint">The regular expression used to constrain the text entered by the user.</param>
        /// <param name="secret">True if the text should be displayed in secret mode, when true the text in the field appears as ****.</param>
        /// <param name="readOnly">True if the text should not be editable.</param>
        /// <returns>An Xml representation of the Requirement.</returns>
        public static string Render(
            string id,
            string saveId,
            string credentialType,
            string labelText,
            Template.Requirements.Label.LabelType labelType,
            string assistiveText,
            string initialText,
            string constraint,
            bool? secret,
            bool? readOnly)
        {
            // The order is fixed: Credential, then Label, then the text box input, all inside one
            // Requirement element.
            var builder = new StringBuilder();

            // Render the enclosing markup of the requirement.
            builder.AppendLine(Requirement.RequirementStart);

            // Render the Credential Element.
            builder.AppendLine(Credential.Render(credentialType, id, saveId));

            // Render any Label Element.
            builder.AppendLine(Label.Render(labelText, labelType, null));

            // Render the text box.
            builder.AppendLine(Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements.Input.TextBox.Render(assistiveText, initialText, constraint, secret, readOnly));

            // Render the enclosing markup of the requirement.
            builder.Append(Requirement.RequirementEnd);

            return builder.ToString();
        }
    }
}
