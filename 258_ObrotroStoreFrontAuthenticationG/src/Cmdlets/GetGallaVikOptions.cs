/*
 * Implements a PowerShell cmdlet that, for each Authentication service passed or piped in, finds
 * the first NetscalerAuthentication among its settings and writes it to the pipeline. If none is
 * found, or any step throws, the exception is logged under the module's logging category with the
 * AG basic authentication sub category. It is then reported as a non-terminating error, so later
 * pipeline input is still processed.
 */
using System;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Logging;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.ConfigurationManager.Exceptions;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Authentication.GallaVik.Cmdlets
{
  /// <summary>
  /// Gets options for the GallaVik Authentication protocol.
  /// </summary>
  [CmdletDescriptionAttribute(
    "Get the GallaVik protocol options",
    "Get the GallaVik Authentication service protocol options.")]
  [CmdletExampleAttribute(
    ExampleName = "Get GallaVik protocol options",
    ExampleCommand = "$authentication = Get-STFAuthenticationService\r\n" +
                     "Get-STFGallaVikOptions -AuthenticationService $authentication",
    ExampleRemarks = "Get the GallaVik options from the specified Authentication service",
    ExampleOutput = "CredentialValidationMode NetscalerGateways\r\n" +
                    "------------------------ -----------------\r\n            Password {}")]
  [CmdletRelatedCmdlets(typeof (SetGallaVikOptions))]
  [Cmdlet("Get", "STFGallaVikOptions", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
  [OutputType(typeof (NetscalerAuthentication))]
  public class GetGallaVikOptions : SDKCmdletBase
  {
    private const string Noun = "GallaVikOptions";

    /// <summary>
    /// Gets or sets the Authentication service for which the GallaVik options are obtained.
    /// </summary>
    [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true,
      HelpMessage = "The Authentication service from which to get the GallaVik options")]
    [ValidateNotNullAttribute]
    public AuthenticationService AuthenticationService { get; set; }

    /// <summary>
    /// Processes this command.
    /// </summary>
    protected override void ProcessRecord()
    {
      try
      {
        // Only the first NetscalerAuthentication is returned; settings of other types are skipped,
        // and any later matches are ignored.
        var authentication =
          AuthenticationService.AuthenticationSettings.Values.OfType<NetscalerAuthentication>().FirstOrDefault();
        if (authentication == null)
        {
          // Throwing here sends the missing-setting case through the same catch as other failures,
          // so it is logged and reported rather than silently producing no output.
          throw new Exception("Authentication method not supported");
        }

        WriteObject(authentication);
      }
      catch (Exception e)
      {
        LogException(e, CmdletConstants.AGBasicAuthentication, CmdletConstants.StoreFrontCategory);
        // The exception's full type name becomes the error id, and no target object is attached.
        WriteError(new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null));
      }
    }
  }
}
