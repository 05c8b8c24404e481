/*
 * Implements Remove-STFAuthenticationService, which deletes a given authentication service through
 * AuthenticationManager, but only when no store services are linked to it. Because ConfirmImpact
 * is High, PowerShell asks for confirmation under the default confirm preference. A linked store
 * stops the removal with an error that lists the stores' virtual paths.
 */
namespace Obrotro.StoreFront.Authentication.Cmdlets
{
    using System;
    using System.Linq;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.Model.Authentication;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;
    using System.Management.Automation;

    /// <summary>
    /// Powershell cmdlet to remove an <see cref="AuthenticationService"/>
    /// </summary>
    [CmdletDescription("Removes an Authentication service", "Remove an existing Authentication service.")]
    [CmdletExample(ExampleName = "Remove an Authentication Service", ExampleCommand = @"Remove-STFAuthenticationService (Get-STFAuthenticationService)", ExampleRemarks = "Removes the specified Authentication service")]
    [Cmdlet(VerbsCommon.Remove, "STFAuthenticationService", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    [OutputType(typeof(AuthenticationService))]
    public class RemoveAuthenticationService : SDKInstallCmdletBase
    {
        #region data

        private const string Noun = "AuthenticationService";

        #endregion

        /// <summary>
        /// Gets or sets the <see cref="AuthenticationService"/> to remove
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "Authentication service to remove")]
        [ValidateNotNull]
        public AuthenticationService AuthenticationService { get; set; }

        protected override void ProcessRecord()
        {
            using (this.CreateCmdletTracer(this.CmdletName))
            {
                try
                {
                    // The service's ToString is the target text shown in the confirmation prompt
                    // and in the -WhatIf message.
                    if (!this.ShouldProcess(this.AuthenticationService.ToString()))
                    {
                        return;
                    }

                    // Check if the Authentication Service is still linked stores before removing
                    var authenticationManager = new AuthenticationManager(this.FrameworkManagement);
                    // Materialised once, so the emptiness check and the error message both read
                    // the same set of stores.
                    var linkedStores = authenticationManager.GetAuthenticationStoreServices(this.AuthenticationService).ToList();
                    if (linkedStores.Any())
                    {
                        // Thrown inside the try, so it is caught below and surfaces as a
                        // non-terminating error, and RemoveAuthenticationService is never called.
                        throw new Exception(string.Format(Properties.Resources.AuthenticationServiceInUse, linkedStores.Select(st => st.VirtualPath).ToArrayString(",")));
                    }

                    // Reached only when no linked stores were found. Nothing is written to the
                    // pipeline on success.
                    authenticationManager.RemoveAuthenticationService(this.AuthenticationService);

                    TraceLine(string.Format("{0}::ProcessRecord Completed", this.CmdletName));
                }
                catch (Exception ex)
                {
                    this.LogException(ex, CmdletConstants.AuthenticationService, CmdletConstants.StoreFrontCategory);
                    TraceLine(string.Format("{0}::ProcessRecord Exception {1}", this.CmdletName, ex));

                    // The error names the virtual path of the service that was to be removed, and
                    // the original exception is kept as the inner exception.
                    this.WriteError(new ErrorRecord(new Exception(string.Format(Properties.Resources.AuthenticationServiceRemovalError, this.AuthenticationService.VirtualPath, ex.Message), ex), ex.GetType().FullName, ErrorCategory.NotSpecified, null));
                }
            }
        }
    }
}
