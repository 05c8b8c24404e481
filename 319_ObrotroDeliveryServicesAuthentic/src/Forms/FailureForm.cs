/*
 * Builds the terminal form for a failure outcome on the "Failed" template, requiring only the None
 * credential type. Unlike CancelledForm, the caller supplies the client status, client result and
 * log message key, and each defaults to null.
 */
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements;
using System.Collections.Generic;
using System.Globalization;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms
{
  /// <summary>
  /// Terminal form for the failure result
  /// </summary>
  public class FailureForm : TerminalForm
  {
    public const string FormName = "Failed";

    public FailureForm(
      FormsTemplateEngine templateEngine,
      IEnumerable<CultureInfo> cultures,
      string clientStatus = null,
      string clientResult = null,
      string logMessageKey = null)
      : base(templateEngine, FormName, new[] { CredentialType.None }, cultures, clientStatus, clientResult, logMessageKey)
    {
    }
  }
}
