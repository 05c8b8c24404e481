/*
 * Removes gateways from a Store service for Unregister-STFStoreGateway, selecting them through one
 * of three parameter sets: a gateway object, a gateway name, or all gateways. After ShouldProcess
 * confirms, it resolves the roaming service for the store's site and the store's authentication
 * service. Each chosen gateway is then passed to RoamingManagement.RemoveGatewayFromStore together
 * with both services. The store, roaming service and authentication service are saved only after
 * the removals for the record have run. Any exception is logged and rethrown instead of being
 * written as a non-terminating error.
 */
using System;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.ConfigurationManager.Factory;
using Obrotro.StoreFront.Model.Common;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.Roaming;
using Obrotro.StoreFront.Stores.Properties;
using Resources = Obrotro.StoreFront.Stores.Properties.Resources;

namespace Obrotro.StoreFront.Stores.Roaming.Cmdlets
{
	/// <summary>
	/// Unregister a gateway that can be used for authentication and launch
	/// </summary>
	[Cmdlet("Unregister", "STF" + Noun, ConfirmImpact = ConfirmImpact.Medium, SupportsShouldProcess = true)]
	[CmdletDescription("Unregister a Gateway from a Store", "Unregister a Gateway from a Store used for authentication and launch (if configured for launch)")]
	[CmdletRelatedCmdlets(typeof(RegisterStoreOptimalLaunchGateway), typeof(RegisterStoreGateway), typeof(UnRegisterStoreOptimalLaunchGateway))]
	[CmdletExample(ExampleName = "Remove Gateway by name", ExampleCommand = "$storeService = Get-STFStoreService\r\nUnRegister-STFStoreGateway -StoreService $storeService -Name Netscaler10x",
				ExampleRemarks = "Remove the Gateway object by name")]
	[CmdletExample(ExampleName = "Remove Gateway by object", ExampleCommand = @"$storeService = Get-STFStoreService
$gateway = Get-STFRoamingGateway -Name Netscaler10x
UnRegister-STFStoreGateway -StoreService $storeService -Gateway $gateway", ExampleRemarks = "Remove the Gateway object Netscaler10x from the only Store")]
	public class UnRegisterStoreGateway : SDKCmdletBase
	{
		private const string Noun = "StoreGateway";
		/// <summary>
		/// These set names are matched by the switch in ProcessRecord. StoreService belongs to no
		/// set, so it is required in all three.
		/// </summary>
		private const string GatewayObjectParamSet = "GatewayObjectParamSet";
		private const string GatewayNameParamSet = "GatewayNameParamSet";
		private const string GatewayAllParamSet = "GatewayAllParamSet";

		#region Parameters

		[Parameter(Position = 0, Mandatory=true, ValueFromPipeline = true, ParameterSetName = GatewayObjectParamSet, HelpMessage = "The Gateway object to remove, either a Roaming or Store gateway")]
		[ValidateNotNullOrEmpty]
		public ICommonGateway Gateway { get; set; }

		[Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, ParameterSetName = GatewayNameParamSet, HelpMessage = "Name of the Gateway to remove")]
		[ValidateNotNullOrEmpty]
		public string Name { get; set; }

		[Parameter(Position = 2, Mandatory = true, ValueFromPipeline = true, ParameterSetName = GatewayAllParamSet, HelpMessage = "Remove all Gateways")]
		public SwitchParameter AllGateways { get; set; }


		/// <summary>
		/// Not bound from the pipeline, so piped values go to the gateway selectors while the same
		/// store is used for every piped record.
		/// </summary>
		[ValidateNotNull]
		[Parameter(Position = 3, Mandatory = true, ValueFromPipeline = false, HelpMessage = "Store service to unregister from")]
		public StoreService StoreService { get; set; }
		
		#endregion

		protected override void ProcessRecord()
		{
			try
			{
				// The confirmation target shows Gateway.Name when a gateway object was passed, and
				// the Name parameter otherwise.
				if (!ShouldProcess($"Gateway: {(ParameterIsPresent("Gateway")? Gateway.Name : Name)}"))
				{
					return;
				}

				var roamingService = (RoamingService)FrameworkManagement.GetRootConfigBasedFeatures(new RoamingServiceFactory(StoreService.SiteId)).First();
				if (roamingService == null)
				{
					throw new Exception("Roaming service not found");
				}

				var storeManagement = new StoreManagement(FrameworkManagement);
				var authService = storeManagement.GetStoreAuthenticationService(StoreService);
				if (authService == null)
				{
					throw new Exception($"Store '{StoreService}' Authentication service not found");
				}

				var roamingManagement = new RoamingManagement(FrameworkManagement);
				switch(ParameterSetName)
				{
					case GatewayAllParamSet:
						// Enumerates a copy, so the loop is unaffected if a removal changes
						// StoreService.Gateways while it runs.
						foreach (var gw in (StoreService.Gateways).Clone())
						{
							roamingManagement.RemoveGatewayFromStore(StoreService, authService, roamingService, gw);
						}
						break;

					case GatewayNameParamSet:
						// The name match ignores case, so "netscaler10x" selects a gateway named
						// Netscaler10x.
						var gatewayByName = StoreService.Gateways.FirstOrDefault(gw => gw.Name.Equals(Name, StringComparison.OrdinalIgnoreCase));
						if (gatewayByName == null)
						{
							WriteWarning(Resources.GatewayNotFound);
						}
						roamingManagement.RemoveGatewayFromStore(StoreService, authService, roamingService, gatewayByName);
						break;

					case GatewayObjectParamSet:
						// A gateway object is matched by comparing each store gateway's Key with
						// the object's Id, ignoring case. A roaming gateway object and a store
						// gateway object with the same Id therefore select the same entry.
						var gatewayByObject = StoreService.Gateways.FirstOrDefault(gw => gw.Key.Equals(Gateway.Id, StringComparison.OrdinalIgnoreCase));
						if (gatewayByObject == null)
						{
							WriteWarning(Resources.GatewayNotFound);
						}
						roamingManagement.RemoveGatewayFromStore(StoreService, authService, roamingService, gatewayByObject);
						break;
				}

				// Reached only when every step above succeeded; an exception before this point
				// skips all three saves.
				StoreService.Save();
				roamingService.Save();
				authService.Save();
			}
			catch (Exception exception)
			{
				// The exception is logged and traced, then rethrown, which ends the command
				// instead of going on to further piped input.
				LogException(exception, 7, 2854, false);
				TraceLine("{0}::ProcessRecord Exception {1}", CmdletName, exception);
				throw;
			}
		}
	}
}
