namespace Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements
{
    using System;
    using System.Text;

    /// <summary>
    /// Defines a set of elements describing a prompt for credentiasl, containing multiple fields for
    /// requirement responses.
    /// </summary>
    public static class Credential
    {
        /// <summary>
        /// The start of the credential element.
        /// </summary>
        private const string CredentialStart = @"        <Credential>";

        /// <summary>
        /// The <ID> format to include in the credential element.
        /// </summary>
        private const string IdFormat = @"          <ID>{0}</ID>";

        /// <summary>
        /// The <SaveID> format to include in the credential element.
        /// </summary>
        private const string SaveIdFormat = @"          <SaveID>{0}</SaveID>";

        /// <summary>
        /// The type format to include in the credential element.
        /// </summary>
        private const string TypeFormat = @"          <Type>{0}</Type>";

        /// <summary>
        /// The end of the credential element.
        /// </summary>
        private const string CredentialEnd = @"        </Credential>";

        /// <summary>
        /// Renders an Xml credential element for a requirement to display a prompt for a credential.
        /// </summary>
        /// <param name="credentialType">The type of the credential.</param>
        /// <param name="id">The given ID of the requirement.</param>
        /// <param name="saveId">The given save ID of the requirement.</param>
        /// <returns>A credential prompt.</returns>
        public static string Render(string credentialType, string id, string saveId)
        {
            // Validate input.
            if(string.IsNullOrEmpty(credentialType))
            {
                // The type is required because the Type element is always written; ID and SaveID
                // are optional.
                throw new ArgumentNullException("credentialType");
            }

            var builder = new StringBuilder();
            builder.AppendLine(CredentialStart);
            // Values are inserted without XML escaping, so they must already be valid XML text.
            if (!string.IsNullOrEmpty(id))
            {
                builder.AppendLine(string.Format(IdFormat, id));
            }
            if (!string.IsNullOrEmpty(saveId))
            {
                builder.AppendLine(string.Format(SaveIdFormat, saveId));
            }

            // Type comes after any ID and SaveID, matching the order in WebViewCredential.
            builder.AppendLine(string.Format(TypeFormat, credentialType));
            builder.Append(CredentialEnd);
            return builder.ToString();
        }
    }
}
