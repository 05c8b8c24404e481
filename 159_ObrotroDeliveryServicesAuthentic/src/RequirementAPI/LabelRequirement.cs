using System.Text;

namespace Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI
{
    /// <summary>
    /// Class to produce the xml block for the label xml
    /// </summary>
    public static class LabelRequirement
	{
        //<Requirement>
        //    <Credential type="None">
        //    </Credential>
        //    <Label type="Information" />
        //    <Input />
        //</Requirement>

        /// <summary>
        /// Render text to the message area.  Used by the controller to render arbitrary text
        /// </summary>
        /// <param name="text">
        /// The text to render
        /// </param>
        /// <param name="labelType">
        /// The message type
        /// </param>
        /// <returns>
        /// Null if invalid inputs otherwise the xml block
        /// </returns>
        public static string Render(string text, Requirements.Label.LabelType labelType)
        {
            // An empty text gives null rather than an empty string, so callers must check for null
            // before appending.
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();

            sb.AppendLine(Requirements.Requirement.RequirementStart);
            sb.AppendLine(Requirements.Credential.Render(Requirements.CredentialType.None, null, null));
            sb.AppendLine(Requirements.Label.Render(text, labelType, null));
            // Label-only requirements use the self-closing NoInput element in place of an input
            // block.
            sb.AppendLine(Requirements.Input.Constants.NoInput);
            sb.Append(Requirements.Requirement.RequirementEnd);

            return sb.ToString();
        }
    }
}
