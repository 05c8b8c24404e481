using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Web;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms
{
  /// <summary>
  /// This message form shows messages with a confirm button. Any reply to it leads to failure.
  /// </summary>
  public class FailureMessageForm : MessageFormBase
  {
    /// <summary>
    /// The field the client posts to confirm. The button ID actually rendered comes from
    /// OkButtonId.
    /// </summary>
    public const string ConfirmMessageButtonID = "confirmBtn";

    /// <summary>
    /// Create a failure message box 
    /// </summary>
    /// <param name="templateEngine">Template engine to release the form</param>
    /// <param name="cultures">Cultures supported by the form</param>
    public FailureMessageForm(FormsTemplateEngine templateEngine, IEnumerable<CultureInfo> cultures, IEnumerable<FormsMessage> messages, string postbackUrl, string cancelUrl)
      : base(templateEngine, cultures, messages, postbackUrl, cancelUrl)
    {      
    }

    /// <summary>
    /// Get the form which will be returned to the client
    /// </summary>
    /// <returns>Form to return to the client</returns>
    public override RenderedForm GetNextForm()
    {
      // Once a reply has been processed, rendering is handed to the failure form that replaced
      // this one.
      if (!ReferenceEquals(CurrentForm, this))
      {
        return CurrentForm.GetNextForm();
      }

      // A form renders only once, from Allocated. A second call on the same form throws.
      if (State != FormState.Allocated)
      {
        throw new FormInvalidStateException();
      }

      State = FormState.Rendered;
      return new RenderedForm()
      {
        Form = TemplateEngine.RenderTemplate(FormName, Cultures,
        new { PostbackUrl = Endpoint, CancelEndpoint = CancelEndpoint, ConfirmButtonID = OkButtonId }, Messages),
        Complete = false
      };
    }

    /// <summary>
    /// Return the results from the form processing
    /// </summary>
    /// <param name="formData">Forms returned by the client</param>
    /// <returns>If the form was successful or needs more asking</returns>
    public override FormResult ProcessFormResponse(HttpContextBase httpContext, NameValueCollection formData)
    {
      // The posted data is ignored. Every reply ends the exchange with failure, and from then on
      // the failure form is the one rendered.
      CurrentForm = new FailureForm(TemplateEngine, Cultures, null, null, null);
      return FormResult.Failure;
    }
  }
}
