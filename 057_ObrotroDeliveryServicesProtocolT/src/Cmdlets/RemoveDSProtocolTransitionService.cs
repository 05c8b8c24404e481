/*
 * Removes the protocol transition feature instance through the registry's framework controller,
 * tracing each step to the registry's log path. ProcessRecord filters the controller's instances
 * by the protocol transition class Guid and takes the first match. It asks for confirmation
 * against that instance's path, then deletes it. A service stop timeout adds an extra warning
 * giving the timeout in seconds, and every other failure gets the generic warning; both are
 * written as non-terminating errors.
 */
namespace Obrotro.DeliveryServices.ProtocolTransitionService.Installer.Cmdlets
{
	#region using

	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Management.Automation;
	using Framework.Deployment.Steps.Properties;
	using Framework.Deployment.Utilities.Exceptions;
	using Framework.Diagnostics;
	using Framework.Feature;
	using Framework.Feature.Exceptions;
	using Framework.Feature.Interfaces;
	using Framework.Install;
	using Framework.Interfaces;
	using FeatureInstance;
	using Resources = ProtocolTransitionService.Installer.Properties.Resources;
	using Trace = System.Diagnostics.Trace;

	#endregion

	/// <summary>
	///   This class defines a new cmdlet to remove a protocol transition service
	/// </summary>
	[Cmdlet(VerbsCommon.Remove, "DSProtocolTransitionService", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
	public class RemoveDSProtocolTransitionService : PSCmdlet
	{
		#region Overrides

		/// <summary>
		/// This cmdlets performs the actual removal of an instance
		/// </summary>
		protected override void ProcessRecord()
		{
		    using (new CmdletTracer(DSRegistry.GetRegistry().Path.LogPath, this))
			{
				Trace.WriteLine(String.Format("{0}-{1} called", VerbsCommon.Remove, Constants.PROTOCOL_TRANSITION_SERVICE_NOUN));
				try
				{
					Trace.WriteLine("Getting framework controller...");
					IFrameworkController frameworkController = DSRegistry.GetRegistry().FrameworkController;
					Trace.WriteLine("Got framework controller.");
					var classId = new Guid(Constants.ProtocolTransitionClassId);

					Trace.WriteLine("Searching for protocol transition instance");
					// The query is copied into a List so that Count and indexing can be used; if
					// several instances match, only the first is removed.
					var instances = new List<IFeatureInstance>(frameworkController.FeatureInstances.Where(testInstance => testInstance.ClassType == classId));
					Trace.WriteLine(String.Format("Finished searching for protocol tranisition instances found: {0}", instances.Count));
                    if (instances.Count == 0)
                    {
                        Trace.WriteLine(String.Format("{0}-{1} could not find instance", VerbsCommon.Remove, Constants.PROTOCOL_TRANSITION_SERVICE_NOUN));
                        // A missing instance reaches the general catch below, so it is reported as
                        // an error rather than as a silent success.
                        throw new FeatureInstanceNotFoundException();
                    }

					// The cast throws if the matching instance is not a
					// ProtocolTransitionFeatureInstance, and the general handler catches that.
					var script = (ProtocolTransitionFeatureInstance) instances[0];
					// Confirmation comes after the lookup so the prompt can show the real instance
					// path.
					if (!ShouldProcess(script.Path))
					{
						return;
					}

					// Remove the feature instance
                    Trace.WriteLine(String.Format("{0}-{1} Deleting Instance...", VerbsCommon.Remove, Constants.PROTOCOL_TRANSITION_SERVICE_NOUN));
					frameworkController.DeleteInstance(script.Id, true);
					WriteVerbose(FrameworkStepsResources.RemovalSuccess);
				}
				catch (ServiceOperationTimeOutException e)
				{
                    Trace.WriteLine(e.ToString());
					// For example, a Timeout of 30 seconds gives TotalSeconds 30, which is
					// formatted into the resource message.
					var additionalMessage = String.Format(
                        Resources.CouldNotShutDownServiceInTimePeriod,
                        e.Timeout.TotalSeconds);
					// This handler sits before catch (Exception) because C# requires the more
					// specific catch to come first.
					WriteWarning(FrameworkStepsResources.RemovalFailure);
					WriteWarning(additionalMessage);

					var error = new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null);
					WriteError(error);
				}
				catch (Exception ex)
				{
                    Trace.WriteLine(ex.ToString());
					WriteWarning(FrameworkStepsResources.RemovalFailure);
					var error = new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null);
					WriteError(error);
				}
			}
		}
		#endregion
	}
}
