using Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI
{
    /// <summary>
    /// Class to help construct a forms message
    /// </summary>
    public class FormsMessage
	{
        /// <summary>
        /// The string to lookup the localised message from the resource manager.
        /// If this string is not found in the resource file, the value of <see href="Message"/> is used as the message.
        /// </summary>
        public string LocalisationKey { get; set; }

        /// <summary>
        /// The message content. If <see href="LocalisationKey"/> is found in the resources, the value of <see href="LocalisationKey"/> is used as the message.
        /// </summary>
        internal string Message { get; set; }

        /// <summary>
        /// Field Ids of the elements to which the message relates.
        /// </summary>
        public IEnumerable<string> FieldIds { get; set; }

        /// <summary>
        /// The type of message
        /// </summary>
        public Requirements.Label.LabelType MessageType { get; set; }

        /// <summary>
        /// Render an error message into an existing xml block for the given requirement
        /// </summary>
        /// <param name="sb">
        /// The StringBuilder to which to render
        /// </param>
        public void RenderMessageToBuffer(StringBuilder sb)
        {
            // The output buffer belongs to the caller. A null buffer throws even when there is no
            // message to render.
            if (sb == null)
            {
                throw new ArgumentNullException("sb");
            }

            // An empty message adds nothing to sb, so the caller's buffer stays unchanged rather
            // than getting an empty requirement.
            if (string.IsNullOrEmpty(this.Message))
            {
                return;
            }

            sb.AppendLine(Requirements.Requirement.RequirementStart);
            sb.AppendLine(Requirements.Credential.Render(Requirements.CredentialType.None, null, null));
            // FieldIds are passed to the label to tie the message to those fields. The message
            // text itself is Message, not LocalisationKey.
            sb.AppendLine(Requirements.Label.Render(this.Message, this.MessageType, this.FieldIds));
            sb.AppendLine(Requirements.Input.Constants.NoInput);
            sb.Append(Requirements.Requirement.RequirementEnd);
        }
    }
}
