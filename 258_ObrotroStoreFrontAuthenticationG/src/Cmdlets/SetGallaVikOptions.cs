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
  /// Sets the options for the GallaVik Authentication protocol.
  /// </summary>
  [CmdletDescriptionAttribute(
    "Set the GallaVik protocol options", "Set the GallaVik Authentication service protocol options.")]
  [CmdletExampleAttribute(
    ExampleName = "Set CredentialValidationMode to password",
    ExampleCommand = "$authentication = Get-STFAuthenticationService\r\n" +
                     "Set-STFGallaVikOptions -AuthenticationService $authentication -CredentialValidationMode Password",
    ExampleRemarks = "Sets the GallaVik CredentialValidationMode to password on the only configured authentication service.")]
  [CmdletRelatedCmdlets(typeof (SetGallaVikOptions))]
  [Cmdlet("Set", "STFGallaVikOptions", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
  public class SetGallaVikOptions : SDKCmdletBase
  {
    private const string Noun = "GallaVikOptions";

    private const string CredentialModeParamSet = "CredentialParamSet";
    private const string LegacyBoolModeParamSet = "LegacyParamSet";

    /// <summary>
    /// Initializes a new instance of the <see cref="SetGallaVikOptions"/> class.
    /// </summary>
    public SetGallaVikOptions()
    {
      // This default stays only until a bound value replaces it. In the legacy parameter set this
      // parameter is never bound, and the value is then replaced from PasswordRequired.
      CredentialValidationMode = CredentialValidationMode.Password;
    }

    /// <summary>
    /// Gets or sets the Authentication service for which the GallaVik options are set.
    /// </summary>
    [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true,
      HelpMessage = "The Authentication service from which to get the GallaVik options")]
    [ValidateNotNullAttribute]
    public AuthenticationService AuthenticationService { get; set; }

    /// <summary>
    /// Gets or sets the CredentialValidationMode setting for the GallaVik authentication.
    /// </summary>
    [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = false, ParameterSetName = CredentialModeParamSet,
      HelpMessage = "The credential validation mode to use for authentication")]
    public CredentialValidationMode CredentialValidationMode { get; set; }

    /// <summary>
    /// Gets or sets whether password is required for authentication.
    /// </summary>
    [Parameter(Position = 2, Mandatory = true, ValueFromPipeline = false, ParameterSetName = LegacyBoolModeParamSet,
      HelpMessage = "Password required for authentication")]
    public bool PasswordRequired { get; set; }

    /// <summary>
    /// Processes this command.
    /// </summary>
    protected override void ProcessRecord()
    {
      // The confirmation text names the service and either the PasswordRequired value or the mode.
      // For example, "-PasswordRequired $true" shows "True" instead of the mode. Declining returns
      // before any lookup or save.
      if (
        !ShouldProcess(string.Format("{0}, {1}", AuthenticationService,
          ParameterIsPresent("PasswordRequired")
            ? PasswordRequired.ToString()
            : CredentialValidationMode.ToString())))
      {
        return;
      }
      try
      {
        var authentication =
          AuthenticationService.AuthenticationSettings.Values.OfType<NetscalerAuthentication>().FirstOrDefault();
        // As with the Get command, a service with no NetscalerAuthentication entry fails here and
        // nothing is changed or saved.
        if (authentication == null)
        {
          throw new Exception("Authentication method not supported");
        }

        // The legacy boolean is mapped to a mode: true gives Password and false
        // gives Kerberos (no password).
        if (ParameterSetName.Equals(LegacyBoolModeParamSet) && ParameterIsPresent("PasswordRequired"))
        {
          CredentialValidationMode = PasswordRequired ? CredentialValidationMode.Password : CredentialValidationMode.Kerberos;
        }

        authentication.CredentialValidationMode = CredentialValidationMode ;
        // The change is persisted only by this save, after the mode has been assigned on the first
        // matching entry.
        AuthenticationService.Save();
      }
      catch (Exception e)
      {
        // Failures, including lookup and save errors, are logged under the AG basic sub-category
        // and reported as non-terminating errors.
        LogException(e, CmdletConstants.AGBasicAuthentication, CmdletConstants.StoreFrontCategory);
        WriteError(new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null));
      }
    }
  }
}
