using Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements;
using System;
using System.Text;

namespace Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI
{
    /// <summary>
    /// Class to produce the xml block for the save credential xml
    /// </summary>
    public static class SaveCredentialRequirement
	{
        //<Requirement>
        //    <Credential type="SaveCredentials">
        //      <Save id="saveCred" />
        //    </Credential>
        //    <Label type="NeverShow">Save credentials on this station</Label>
        //    <Input>
        //      <CheckBox>
        //        {<InitialValue>true</InitialValue>}
        //      </CheckBox>
        //    </Input>
        //</Requirement>

        public static string Render(
            string saveCredentialId,
            string labelText,
            Requirements.Label.LabelType labelType,
            string assistiveText,
            bool? initiallyChecked)
        {
            // The SaveCredentials credential needs an id. Null and empty both throw
            // ArgumentNullException.
            if (string.IsNullOrEmpty(saveCredentialId))
            {
                throw new ArgumentNullException("saveCredentialId");
            }

            StringBuilder sb = new StringBuilder();

            sb.AppendLine(Requirements.Requirement.RequirementStart);
            // No save id is passed here, because the credential itself carries saveCredentialId.
            sb.AppendLine(Requirements.Credential.Render(Requirements.CredentialType.SaveCredentials, saveCredentialId, null));
            sb.AppendLine(Requirements.Label.Render(labelText, labelType, null));
            sb.AppendLine(Requirements.Input.CheckBox.Render(initiallyChecked, assistiveText));
            sb.Append(Requirements.Requirement.RequirementEnd);

            return sb.ToString();
        }
	}
}
