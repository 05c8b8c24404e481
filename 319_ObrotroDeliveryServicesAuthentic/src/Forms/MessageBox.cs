/*
 * Shows a single message to the client and waits for an OK button press. The constructor turns the
 * message key and icon into one FormsMessage. GetNextForm renders the template once with the
 * postback, cancel and heading values. ProcessFormResponse then checks whether the OK button's
 * field came back in the posted data. Rendering is allowed only while the form is still Allocated,
 * so a second render throws.
 */
using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Web;
using FormsMessage = Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI.FormsMessage;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms
{
  public class MessageBox : MessageFormBase
  {
    public const string ButtonId = "okBtn";

    public enum Icon
    {
      None,
      Information,
      Warning,
      Error,
      Confirmation,
    }

    public MessageBox(FormsTemplateEngine templateEngine, IEnumerable<CultureInfo> cultures,
                          string message,
                      Icon icon,
                          string postbackUrl,
                          string cancelUrl, 
                          string heading = null)
      : base(templateEngine, cultures, new FormsMessage[] { }, postbackUrl, cancelUrl, heading)
    {
      // A null, empty or whitespace-only message is rejected because it becomes the localisation
      // key of the only message.
      if (string.IsNullOrWhiteSpace(message))
      {
        throw new ArgumentNullException("message");
      }

      // Each icon maps to one label type, for example Confirmation maps to confirmation. An icon value
      // outside the enum adds no message.
      switch (icon)
      {
        case Icon.None:
          this.Messages.Add(new FormsMessage() { LocalisationKey = message, MessageType = Label.LabelType.plain });
          break;
        case Icon.Information:
          this.Messages.Add(new FormsMessage() { LocalisationKey = message, MessageType = Label.LabelType.information });
          break;
        case Icon.Warning:
          this.Messages.Add(new FormsMessage() { LocalisationKey = message, MessageType = Label.LabelType.warning });
          break;
        case Icon.Error:
          this.Messages.Add(new FormsMessage() { LocalisationKey = message, MessageType = Label.LabelType.error });
          break;
        case Icon.Confirmation:
          this.Messages.Add(new FormsMessage() { LocalisationKey = message, MessageType = Label.LabelType.confirmation });
          break;
      }

      // The OK button id is fixed to okBtn, and VerifyFormFields looks for exactly this field name
      // in the posted data.
      this.OkButtonId = ButtonId;
    }

    public override RenderedForm GetNextForm()
    {
      // FormBase's constructor leaves State as Allocated, so this throws once the form is Rendered
      // or Processed.
      if (State != FormState.Allocated)
      {
        throw new FormInvalidStateException();
      }

      State = FormState.Rendered;
      return new RenderedForm()
      {
        Form = TemplateEngine.RenderTemplate(FormName, Cultures,
          new
          {
            PostbackUrl = Endpoint,
            CancelEndpoint = CancelEndpoint,
            DisplayHeading = this.DisplayHeading,
            HeadingText = this.HeadingText,
            OkButtonId = this.OkButtonId
          }, Messages),
        Complete = false
      };
    }

    public override FormResult ProcessFormResponse(HttpContextBase httpContext, NameValueCollection formData)
    {
      // Both paths set State to Processed. A post with no okBtn field returns NeedMoreInformation.
      // Any value, even an empty string, counts as present and gives Success.
      if (!this.VerifyFormFields(formData))
      {
        State = FormState.Processed;
        return FormResult.NeedMoreInformation;
      }

      State = FormState.Processed;
      return FormResult.Success;
    }

    private bool VerifyFormFields(NameValueCollection formData)
    {
      return formData.IsFieldPresent(this.OkButtonId);
    }
  }
}
