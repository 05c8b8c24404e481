/*
 * Base for forms that show a list of messages. It registers under the fixed "Messages" template
 * name with CredentialType.None as its only requirement and copies the supplied messages into the
 * inherited Messages collection. It also sets heading and OK-button values for derived forms,
 * starts in the Incomplete state and points CurrentForm at itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web;
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI;
using Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms
{
    public abstract class MessageFormBase : FormBase
    {
        protected bool DisplayHeading { get; private set; }
        protected string HeadingText { get; private set; }
        protected string OkButtonId { get; set; }
        protected MessageFormBase(FormsTemplateEngine templateEngine, IEnumerable<CultureInfo> cultures, IEnumerable<FormsMessage> messages, string postbackUrl, string cancelUrl, string heading = null)
            : base(templateEngine, cultures, postbackUrl, cancelUrl, MessageFormName, new [] { CredentialType.None })
        {
            // A null message list is rejected before AddRange, while an empty sequence is
            // accepted.
            if (messages == null)
                throw new ArgumentNullException("messages");

            Messages.AddRange(messages);
            // The heading is shown only when it contains non-whitespace text, yet HeadingText
            // keeps the raw value even when it is null or blank.
            DisplayHeading = !string.IsNullOrWhiteSpace(heading);
            HeadingText = heading;
            // This is the default button id, which derived classes can replace through the
            // protected setter.
            OkButtonId = "confirmBtn";
            State = FormState.Incomplete;
            CurrentForm = this;
        }

        public const string MessageFormName = "Messages";
        protected IForm CurrentForm;
    }
}
