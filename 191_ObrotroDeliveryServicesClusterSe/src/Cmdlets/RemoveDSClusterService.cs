/*
 * Implements Remove-DSClusterService. It scans the framework controller's feature instances for
 * the first one whose class id matches the cluster service class. After confirmation, it deletes
 * that instance through the controller. A shutdown timeout is reported with its own warning that
 * gives the timeout in seconds. Any other failure gets the generic removal warning and an error
 * record.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
using Obrotro.DeliveryServices.ClusterService.FeatureInstance;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities.Exceptions;
using Obrotro.DeliveryServices.ClusterService.Installer.Properties;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.ClusterService.FeatureInstance.Properties;
using Obrotro.DeliveryServices.ClusterService.Contract;

namespace Obrotro.DeliveryServices.ClusterService.Installer.Cmdlets
{
    /// <summary>
    /// Cmdlet to remove an install of the Cluster Service feature type
    /// </summary>
	[Cmdlet(VerbsCommon.Remove, @"DSClusterService", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class RemoveDSClusterService : DSCmdletBase
    {
        protected override void ProcessRecord()
        {
            using (CreateCmdletTracer())
            {
                TraceLine("Remove-DSClusterService called");

                try
                {
                    var controller = DSRegistry.GetRegistry().FrameworkController;
                    // This GUID must equal the class id that AddDSClusterService creates instances
                    // with.
                    var typeId = new Guid("26195210-67DA-430A-AD9B-BFBE07BC1789");

                    // look for all the feature instances managed by this controller
                    // if we find a Cluster Service feature instance then
                    // we remove it
                    ClusterServiceFeatureInstance feature = null;

                    // Only the first matching instance is removed. Any further matches are left in
                    // place.
                    foreach (var instance in controller.FeatureInstances)
                    {
                        if (instance.ClassType.Equals(typeId))
                        {
                            TraceLine("RemoveDSClusterService found instance.");
                            // If the matching instance is not a ClusterServiceFeatureInstance, the
                            // as cast yields null, and the instance is reported as not found.
                            feature = instance as ClusterServiceFeatureInstance;
                            break;
                        }
                    }

                    TraceLine("Finished searching for instance, found {0}", feature == null ? "null" : feature.Path);

                    if (feature == null)
                    {
                        throw new FeatureInstanceNotFoundException();
                    }

                    // The confirmation check comes after the lookup, so -WhatIf still reports an
                    // error when nothing is installed.
                    if (!ShouldProcess(feature.Path))
                    {
                        return;
                    }

                    TraceLine("RemoveDSClusterService calling FrameworkController.DeleteInstance");
                    controller.DeleteInstance(feature.Id, true);
                    WriteVerbose(FrameworkStepsResources.RemovalSuccess);
                }
                catch (ServiceOperationTimeOutException stex)
                {
                    TraceLine(stex.ToString());
                    // For example, a 30-second Timeout gives TotalSeconds 30 in the formatted
                    // message.
                    var message = string.Format(Resources.CouldNotShutDownServiceInTimePeriod, stex.Timeout.TotalSeconds);
                    WriteWarning(FrameworkStepsResources.RemovalFailure);
                    WriteWarning(message);
                    // Unlike the general case, the error id here is only the exception type name,
                    // with no verb-noun prefix.
                    var error = new ErrorRecord(stex, stex.GetType().FullName, ErrorCategory.NotSpecified, null);
                    WriteError(error);
                }
                catch (Exception ex)
                {
                    TraceLine(ex.ToString());
                    WriteWarning(FrameworkStepsResources.RemovalFailure);
                    var activity = string.Format("{0}-{1}", VerbsCommon.Remove, ClusterService.ClusterServiceNoun);
                    var errorId = string.Format("{0}, {1}", activity, ex.GetType().FullName);
                    var error = new ErrorRecord(ex, errorId, ErrorCategory.NotSpecified, null);
                    WriteError(error);
                }
            }
        }
    }
}
