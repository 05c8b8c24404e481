/*
 * Deletes the Configuration Replication feature instance from the framework controller.
 * ProcessRecord scans the controller's instances for the first one whose class GUID matches the
 * one Add-DSConfigurationReplication uses. It confirms against that instance's path and calls
 * DeleteInstance with a second argument of true. Each step is written to Trace listeners through
 * TraceLine, inside a CmdletTracer built on the registry's log path. A
 * ServiceOperationTimeOutException gets an extra warning that states the timeout in seconds. Other
 * failures, including finding no instance, give a removal-failure warning and a non-terminating
 * error.
 */
namespace Obrotro.DeliveryServices.ConfigurationReplication.Installer.Cmdlets
{
    using System;
    using System.Diagnostics;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.ConfigurationReplication.FeatureInstance;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
    using Obrotro.DeliveryServices.Framework.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.Install;
    using Installer.Properties;
    using Obrotro.DeliveryServices.Framework.Deployment.Utilities.Exceptions;

    /// <summary>
    /// Removes the Configuration Replication instance (and possibly Windows service) from the Delivery Services environment
    /// </summary>
    [Cmdlet(VerbsCommon.Remove, ConfigurationReplication.ConfigurationReplicationNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class RemoveDSConfigurationReplication : PSCmdlet
    {
        /// <summary>
        /// The ProcessRecord method
        /// </summary>
        protected override void ProcessRecord()
        {
            // Both catch blocks run inside this using block, so their TraceLine calls happen
            // before the tracer is disposed.
            using (new CmdletTracer(DSRegistry.GetRegistry().Path.LogPath, this))
            {
                TraceLine("Remove-DSConfigurationReplication called");
                try
                {
                    TraceLine("Getting feature controller.");
                    var controller = DSRegistry.GetRegistry().FrameworkController;
                    TraceLine("Got feature controller.");

                    var classId = new Guid("E6BB3590-D9BD-4e76-8D4D-A340A8635413");
                    TraceLine("Searching for Configuration Replication instance");
                    ConfigurationReplicationFeatureInstance instance = null;
                    // Only the first match is taken; the loop stops at the break even if other
                    // instances carry the same class GUID.
                    foreach (IFeatureInstance inst in controller.FeatureInstances)
                    {
                        if (inst.ClassType.Equals(classId))
                        {
                            TraceLine("RemoveDSConfigurationReplication found Configuration Replication instance.");
                            // The as cast gives null when the matching instance is of another
                            // type, and that case then takes the not-found path below.
                            instance = inst as ConfigurationReplicationFeatureInstance;
                            break;
                        }
                    }

                    // instance.Path is read only when instance is non-null, so this line is
                    // reached without throwing whether or not a match was found.
                    TraceLine("Finished searching for Configuration Replication instance found " + (instance == null ? "null" : instance.Path));

                    if (instance == null)
                    {
                        TraceLine("RemoveDSConfigurationReplication could not find Configuration Replication instance.");
                        // This is thrown before ShouldProcess, so a missing instance is reported
                        // as an error even under -WhatIf.
                        throw new FeatureInstanceNotFoundException();
                    }

                    if (!ShouldProcess(instance.Path))
                    {
                        return;
                    }

                    TraceLine("RemoveDSConfigurationReplication calling FrameworkController.DeleteInstance");
                    controller.DeleteInstance(instance.Id, true);

                    WriteVerbose(FrameworkStepsResources.RemovalSuccess);
                }
                catch (ServiceOperationTimeOutException s)
                {
                    // This catch must precede the general Exception catch, because C# picks the
                    // first matching clause; timeouts get the extra message only here.
                    TraceLine(s.ToString());
                    // The timeout is given in seconds, e.g. a 30-second timeout puts 30 into the
                    // resource message.
                    var message = string.Format(Resources.CouldNotShutDownServiceInTimePeriod, s.Timeout.TotalSeconds);

                    WriteWarning(FrameworkStepsResources.RemovalFailure);
                    WriteWarning(message);

                    // Unlike the general catch, this error ID is only the exception's type name,
                    // without the "Remove-" prefix.
                    ErrorRecord error = new ErrorRecord(s, s.GetType().FullName, ErrorCategory.NotSpecified, null);
                    WriteError(error);
                }
                catch (Exception e)
                {
                    TraceLine(e.ToString());
                    WriteWarning(FrameworkStepsResources.RemovalFailure);
                    string errorId = string.Format("{0}-{1}", "Remove", ConfigurationReplication.ConfigurationReplicationNoun);
                    ErrorRecord error = new ErrorRecord(e, string.Format("{0}, {1}", errorId, e.GetType().FullName), ErrorCategory.NotSpecified, null);
                    WriteError(error);
                }
            }
        }

        /// <summary>
        /// Writes a line to any enabled listeners
        /// </summary>
        /// <param name="format">String to format</param>
        /// <param name="args">Parameters of the formatted string.</param>
        protected static void TraceLine(string format, params object[] args)
        {
            // Every call in this class passes only the format string, so args is empty and the
            // text goes through string.Format unchanged.
            Trace.WriteLine(string.Format(format, args));
        }
    }
}
