/*
 * Provides the PowerShell command that uninstalls the credential wallet feature instance and takes
 * no parameters. It scans the framework controller's feature instances for the fixed class id and
 * keeps the first match. The match's path is passed to ShouldProcess, and the instance is then
 * deleted by its Id. Progress is written through Trace.WriteLine inside a CmdletTracer built with
 * the registry log path. If the service does not stop in time, an extra warning carries the
 * timeout in seconds; other failures get a generic warning and an error record.
 */
namespace Obrotro.DeliveryServices.CredentialWallet.Installer.Cmdlets
{
    using System;
    using System.Diagnostics;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.CredentialWallet.FeatureInstance;
    using Obrotro.DeliveryServices.CredentialWallet.Installer.Properties;
    using Obrotro.DeliveryServices.Framework.Deployment.Utilities.Exceptions;
    using Obrotro.DeliveryServices.Framework.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;

    /// <summary>
    /// Unlike the add command, ShouldProcess runs only after the lookup, so -WhatIf still reports
    /// an error when no instance is installed.
    /// </summary>
    [Cmdlet(VerbsCommon.Remove, CredentialWalletCmdletConstants.CREDENTIAL_WALLET_NOUN, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class RemoveDSCredentialWallet : PSCmdlet
    {
        protected override void ProcessRecord()
        {
            // This class derives from PSCmdlet rather than the add command's base class, so it
            // builds the tracer itself.
            using (new CmdletTracer(DSRegistry.GetRegistry().Path.LogPath, this))
            {
                TraceLine("Remove-DSCredentialWallet called");

                try
                {
                    TraceLine("Getting framework controller.");

                    var frameworkController = DSRegistry.GetRegistry().FrameworkController;

                    TraceLine("Got framework controller.");

                    var featureClassId = new Guid("dc573003-ee17-4775-a175-39b894536d35");

                    TraceLine("Searching for credential wallet instance");

                    CredentialWalletFeatureInstance credentialWalletInstance = null;
                    // Only the first instance with a matching class id is used; any others are
                    // ignored.
                    foreach (var featureInstance in frameworkController.FeatureInstances)
                    {
                        if (featureInstance.ClassType.Equals(featureClassId))
                        {
                            TraceLine("RemoveDSCredentialWallet found Credential Wallet instance.");
                            // If a matching instance is not this type, `as` yields null and it is
                            // treated as not found.
                            credentialWalletInstance = featureInstance as CredentialWalletFeatureInstance;
                            break;
                        }
                    }

                    TraceLine("Finished searching for credential wallet instance found " + (credentialWalletInstance == null ? "null" : credentialWalletInstance.Path));

                    if (credentialWalletInstance == null)
                    {
                        TraceLine("RemoveDSCredentialWallet could not find Credential Wallet instance.");
                        throw new FeatureInstanceNotFoundException();
                    }

                    // The confirmation target is the instance's path, not its id.
                    if (!this.ShouldProcess(credentialWalletInstance.Path))
                    {
                        return;
                    }

                    TraceLine("RemoveDSCredentialWallet calling FrameworkController.DeleteInstance");
                    frameworkController.DeleteInstance(credentialWalletInstance.Id, true);
                    this.WriteVerbose(FrameworkStepsResources.RemovalSuccess);
                }
                catch (ServiceOperationTimeOutException exception)
                {
                    TraceLine(exception.ToString());
                    // This catch must come before the general one. For example, a 30-second
                    // timeout formats as 30 into the resource message.
                    string message = string.Format(Resources.CouldNotShutDownServiceInTimePeriod, exception.Timeout.TotalSeconds);

                    this.WriteWarning(FrameworkStepsResources.RemovalFailure);
                    this.WriteWarning(message);
                    var record = new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null);
                    this.WriteError(record);
                }
                catch (Exception exception)
                {
                    TraceLine(exception.ToString());
                    this.WriteWarning(FrameworkStepsResources.RemovalFailure);
                    var record = new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null);
                    this.WriteError(record);
                }
            }
        }

        /// <summary>
        /// Formatting happens only when args are given. Messages passed alone, such as exception
        /// text containing braces, are written unchanged and cannot raise a FormatException.
        /// </summary>
        protected static void TraceLine(string format, params object[] args)
        {
            Trace.WriteLine(args == null || args.Length == 0 ? format : string.Format(format, args));
        }
    }
}
