/*
 * Changes the Explicit authentication options of a given AuthenticationService and saves them.
 * ProcessRecord finds the first ExplicitBL among the service's settings and routes each optional
 * parameter through base-class helpers together with the current setting. It writes the results
 * back onto that ExplicitBL and then calls Save on the service. The domain list goes to a helper
 * along with the DomainSelection object itself, while the other options are assigned from the
 * helper's return value. Nothing is written to the pipeline. Failures are logged and reported as
 * non-terminating errors, and a failure before Save leaves the service unsaved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Authentication.Explicit.Cmdlets
{
    [CmdletDescription("Set the ExplicitCommon protocol options",
        "Set the ExplicitCommon Authentication service protocol options.")]
    [CmdletExample(ExampleName = "Set the ExplicitCommon protocol options",
        ExampleCommand =
            @"$authentication = Get-STFAuthenticationService
Set-STFExplicitCommonOptions -AuthenticationService $authentication -Domains @(""Alpha"",""Beta"",""Capa"") -DefaultDomain Alpha -HideDomainField $true -AllowUserPasswordChange Always -ShowPasswordExpiryWarning Windows -PasswordExpiryWarningPeriod 10",
        ExampleRemarks = "Sets the ExplicitCommon options on the only configured authentication service.")]
    [CmdletRelatedCmdlets(typeof(GetExplicitCommonOptions))]
    [Cmdlet(VerbsCommon.Set, "STFExplicitCommonOptions", SupportsShouldProcess = true,
            ConfirmImpact = ConfirmImpact.Low)]
    public class SetExplicitCommonOptions : SDKCmdletBase
    {
        private const string Noun = "ExplicitCommonOptions";

        /// <summary>
        ///   The authentication service to set the Explicit common options for.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true,
            HelpMessage = "The Authentication service to set the ExplicitCommon options for")]
        [ValidateNotNull]
        public AuthenticationService AuthenticationService { get; set; }

        /// <summary>
        ///   The list of domains trusted by the Explicit authentication method.
        /// </summary>
        [Parameter(Position = 1, Mandatory = false, ValueFromPipeline = false,
            HelpMessage = "List of trusted domains")]
        public string[] Domains { get; set; }

        /// <summary>
        ///   The default domain presented to the user.
        /// </summary>
        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = false,
            HelpMessage = "The default domain to use when omitted during login")]
        public string DefaultDomain { get; set; }

        /// <summary>
        ///   Convenience field indicated if domain form should be hidden.
        /// </summary>
        [Parameter(Position = 3, Mandatory = false, ValueFromPipeline = false,
            HelpMessage = "Hide the domain field on the login form")]
        public bool HideDomainField { get; set; }

        /// <summary>
        ///   Describes if a user can change a password.
        /// </summary>
        [Parameter(Position = 4, Mandatory = false, ValueFromPipeline = false,
            HelpMessage = "Configure when a user can change a password")]
        [ValidateNotNull]
        public PasswordChange AllowUserPasswordChange { get; set; }

        /// <summary>
        ///   Indicates a password expiry warning should be shown.
        /// </summary>
        [Parameter(Position = 5, Mandatory = false, ValueFromPipeline = false,
            HelpMessage = "Show the password expiry warning to the user")]
        [ValidateNotNull]
        public PasswordExpiryWarning ShowPasswordExpiryWarning { get; set; }

        /// <summary>
        ///   Specifies the period of time in days before the password expiry warning should be shown.
        /// </summary>
        [Parameter(Position = 6, Mandatory = false, ValueFromPipeline = false,
            HelpMessage = "The period of time in days before the expiry warning should be shown")]
        [ValidateNotNull]
        public int PasswordExpiryWarningPeriod { get; set; }

        /// <summary>
        ///   Allow a zero length password.
        /// </summary>
        [Parameter(Position = 7, Mandatory = false, ValueFromPipeline = false,
            HelpMessage = "Allow a zero length password")]
        [ValidateNotNull]
        public bool AllowZeroLengthPassword { get; set; }

        /// <summary>
        /// Runs once for each AuthenticationService received, whether it is bound by position 0 or
        /// piped in. Piping several services therefore applies the same parameter values to each
        /// and saves each one.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // The same lookup as in GetExplicitCommonOptions: the first value whose runtime
                // type is ExplicitBL, whatever its key.
                var options = AuthenticationService.AuthenticationSettings.Values.OfType<ExplicitBL>().FirstOrDefault();
                if (options == null)
                {
                    throw new Exception("Authentication method not supported");
                }

                // The domain list is applied before DefaultDomain is read back from
                // DomainSelection. The current default passed below is therefore the one present
                // after the list step has run.
                SetListParameterOrDefault("Domains", Domains, options.DomainSelection);
                // Each string names the property passed beside it, so the two must be kept in step
                // when a parameter is renamed. The third argument is always the setting currently
                // held in options.
                options.DomainSelection.DefaultDomain = GetParameterValueOrDefault("DefaultDomain", DefaultDomain,
                                                                                   options.DomainSelection.
                                                                                       DefaultDomain);
                // HideDomainField and the value-type parameters below hold their type's default,
                // false or 0, when omitted. The property value alone cannot tell an omitted
                // parameter from an explicit false or 0.
                options.HideDomainField = GetParameterValueOrDefault("HideDomainField", HideDomainField,
                                                                     options.HideDomainField);
                options.AllowUserPasswordChange = GetParameterValueOrDefault("AllowUserPasswordChange",
                                                                             AllowUserPasswordChange,
                                                                             options.AllowUserPasswordChange);
                options.ShowPasswordExpiryWarning = GetParameterValueOrDefault("ShowPasswordExpiryWarning",
                                                                               ShowPasswordExpiryWarning,
                                                                               options.ShowPasswordExpiryWarning);
                // The period is an int in days with no range attribute, so any int, including 0 or
                // a negative value, reaches the helper.
                options.PasswordExpiryWarningPeriod = GetParameterValueOrDefault("PasswordExpiryWarningPeriod",
                                                                                 PasswordExpiryWarningPeriod,
                                                                                 options.PasswordExpiryWarningPeriod);
                options.AllowZeroLengthPassword = GetParameterValueOrDefault("AllowZeroLengthPassword",
                                                                             AllowZeroLengthPassword,
                                                                             options.AllowZeroLengthPassword);
                // Save runs only after every option has been assigned. An exception from any
                // earlier step skips it, although assignments already made to options remain on
                // that object.
                AuthenticationService.Save();
            }
            catch (Exception ex)
            {
                LogException(ex, CmdletConstants.ExplicitAuthentication, CmdletConstants.StoreFrontCategory, false);
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
