/*
 * PowerShell Set cmdlet that changes the Kerberos domain hint on a DomainService object passed in,
 * such as one written by Get-STFDomainService, and saves it. ProcessRecord asks ShouldProcess
 * first, so -WhatIf or a declined confirmation leaves the object unchanged. Otherwise it assigns
 * the hint on the object's KerberosSettings and calls Save on that same object. Failures are
 * logged and written as non-terminating errors.
 */
namespace Obrotro.StoreFront.WindowsServices.Domain.Cmdlets
{
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.Model.WindowsServices.Domain;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;
    using Obrotro.StoreFront.Utilities;

    using System;
    using System.Management.Automation;

    /// <summary>
    ///  Updates the Domain service configuration
    /// </summary>
    [CmdletDescription("Update the Domain service", "Update the configuration of the Domain service.")]
    [CmdletExample(ExampleName = "Change the Domain service Kerberos domain hint", 
                   ExampleCommand = "Set-STFDomainService -DomainService \"domain.test.com\"", 
                   ExampleRemarks = "Configure the Domain service with a Kerberos domain hint.")]
    [CmdletRelatedCmdlets(typeof(GetDomainService))]
    [Cmdlet(VerbsCommon.Set, "STFDomainService", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium)]
    public class SetDomainService : SDKCmdletBase
    {
        private const string Noun = "DomainService";

        /// <summary>
        /// Gets or sets the Domain service
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Domain Service to configure.")]
        [ValidateNotNull]
        public DomainService DomainService { get; set; }

        /// <summary>
        /// Gets or sets Domain service kerberos domain hint
        /// </summary>
        [Parameter(Position = 1, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The Kerberos domain hint.")]
        [ValidateNotNull]
        public string KerberosDomainHint { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                // The hint string is the confirmation target, so when -KerberosDomainHint is
                // omitted the target is null.
                if (!this.ShouldProcess(this.KerberosDomainHint))
                {
                    return;
                }

                // The current hint is passed as the third argument, alongside the parameter name
                // and the supplied value.
                this.DomainService.KerberosSettings.DomainHint = this.GetParameterValueOrDefault("KerberosDomainHint", this.KerberosDomainHint, this.DomainService.KerberosSettings.DomainHint);

                // Save is called on the piped object itself, so the change is persisted through
                // that object rather than through a fresh lookup.
                this.DomainService.Save();
            }
            catch (System.Exception ex)
            {
                this.LogException(ex, LogEvent.UpdatingConfigurationFailed, LogEventCategory.Read);

                // Any failure, including one from Save, becomes a NotSpecified error whose id is
                // the exception's full type name.
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
