using Obrotro.DeliveryServices.Authentication.Forms.Engine.Interfaces;
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.Forms.Template.RequirementAPI;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Diagnostics;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Web;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms
{
  /// <summary>
  /// Forms start in Allocated and move through Rendered to Processed through their subclasses. The
  /// template must exist before the form is built.
  /// </summary>
  public abstract class FormBase : IForm
  {
    protected readonly string FormName;
    /// <summary>
    /// Subclasses fill this list after base construction, for example MessageBox adds its message
    /// here.
    /// </summary>
    protected readonly IList<FormsMessage> Messages = new List<FormsMessage>();
    protected readonly FormsTemplateEngine TemplateEngine;
    protected readonly IEnumerable<CultureInfo> Cultures;

    protected readonly string Endpoint;
    protected readonly string CancelEndpoint;

    /// <summary>
    /// The Http Context Id (MVC3) for state storage
    /// </summary>
    public const string StateContextID = "StateContext";

    #region Constructor

    /// <summary>
    /// Construct a form base object
    /// </summary>
    /// <param name="templateEngine">Template engine that can satisfy the forms</param>
    /// <param name="formName">Name of the form</param>  
    /// <param name="credentialTypes">Credentials types that the client must be able to satisfy in order to be shown the form</param>
    protected FormBase(
      FormsTemplateEngine templateEngine,
      IEnumerable<CultureInfo> cultures,
      string postbackUrl,
      string cancelUrl,
      string formName,
      IEnumerable<string> credentialTypes)
    {
      // Enforce the parameters for the constructor
      if (templateEngine == null)
      {
        throw new ArgumentNullException("templateEngine");
      }

      // Null and empty names are both reported as ArgumentNullException.
      if (String.IsNullOrEmpty(formName))
      {
        throw new ArgumentNullException("formName");
      }

      // The cancel URL may be null or empty. Only the postback URL is required.
      if (String.IsNullOrEmpty(postbackUrl))
      {
        throw new ArgumentNullException("postbackUrl");
      }

      // A missing template is logged and rejected at construction, so rendering never meets an
      // unknown name.
      if (!templateEngine.TemplateExists(formName))
      {
        FormsProtocolLogger.LogTemplateNotFound(formName);
        throw new ArgumentOutOfRangeException("formName");
      }

      this.FormName = formName;

      this.TemplateEngine = templateEngine;

      this.RequiredCredentialTypes = credentialTypes;

      this.Endpoint = postbackUrl;

      this.CancelEndpoint = cancelUrl;

      // Cultures and credential types are stored as given, with no null check.
      this.Cultures = cultures;

      this.State = FormState.Allocated;
    }

    #endregion // Constructor

    #region IForm Members

    /// <summary>
    /// Get the form which will be returned to the client
    /// </summary>
    /// <returns>Form to return to the client</returns>
    public abstract RenderedForm GetNextForm();

    /// <summary>
    /// Return the results from the form processing
    /// </summary>
    /// <param name="formData">Forms returned by the client</param>
    /// <returns>If the form was successful or needs more asking</returns>
    public abstract FormResult ProcessFormResponse(HttpContextBase httpContext, NameValueCollection formData);

    /// <summary>
    /// Get the identifiers for the credentials that the form requires
    /// </summary>
    public IEnumerable<string> RequiredCredentialTypes { get; private set; }

    /// <summary>
    /// Access the current state of the form
    /// </summary>
    public FormState State { get; protected set; }
    #endregion //IForm Members

  }
}
