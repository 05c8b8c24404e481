using System.Text;

namespace Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI
{
    /// <summary>
    /// Class to produce the xml block for the button requirement xml
    /// </summary>
    public static class ButtonRequirement
    {
        //<Requirement>
        //    <Credential type="None">
        //    </Credential>
        //    <Label type="None" />
        //    <Input>
        //      {<AssistiveText>...</AssistiveText>}
        //      <Button>...</Button>
        //    </Input>
        //</Requirement>

        /// <summary>
        /// Return the xml block for a button requirement
        /// </summary>
        /// <param name="buttonId">
        /// The id of the button
        /// </param>
        /// <param name="buttonText">
        /// The text on the button
        /// </param>
        /// <param name="assistiveText">
        /// Any assistive text to help guide the user (tooltip)
        /// </param>
        /// <returns>
        /// The button xml block
        /// </returns>
        public static string Render(
            string buttonId,
            string buttonText,
            string assistiveText)
        {
            StringBuilder sb = new StringBuilder();

            // A requirement always holds Credential, Label and Input in this order. A button uses
            // credential type None with the button id and no save id.
            sb.AppendLine(Requirements.Requirement.RequirementStart);
            sb.AppendLine(Requirements.Credential.Render(Template.Requirements.CredentialType.None, buttonId, null));
            // The button has no label text, and its label type is none.
            sb.AppendLine(Template.Requirements.Label.Render(null, Template.Requirements.Label.LabelType.none, null));
            sb.AppendLine(Template.Requirements.Input.Button.Render(buttonText, assistiveText));
            sb.Append(Requirements.Requirement.RequirementEnd);
            
            return sb.ToString();
        }
    }
}
