/*
 * Defines the terminal form for a cancelled outcome. It uses the "Cancelled" template and requires
 * only the None credential type. It passes the fixed strings "success" and "cancelled" to
 * TerminalForm in the positions where FailureForm passes its client status and result.
 */
using Obrotro.DeliveryServices.Authentication.Forms.Template;
using Obrotro.DeliveryServices.Authentication.Forms.Template.Requirements;
using System.Collections.Generic;
using System.Globalization;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Forms
{
  /// <summary>
  /// Terminal form for the cancelled result
  /// </summary>
  public class CancelledForm : TerminalForm
  {
    /// <summary>
    /// Also handed to the base as the template name.
    /// </summary>
    public const string FormName = "Cancelled";

    public CancelledForm(
      FormsTemplateEngine templateEngine,
      IEnumerable<CultureInfo> cultures)
      : base(
        templateEngine,
        FormName,
        new[] { CredentialType.None },
        cultures,
        "success",
        "cancelled")
    {
    }
  }
}
