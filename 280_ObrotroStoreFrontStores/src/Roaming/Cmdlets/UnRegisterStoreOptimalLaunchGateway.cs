/*
 * Removes optimal launch gateway entries from a Store service for
 * Unregister-STFStoreOptimalLaunchGateway, selected by gateway name, by gateway object, or all at
 * once. After ShouldProcess confirms, it resolves the roaming service for the store's site. It
 * then passes the store and the roaming service to an overload of
 * RoamingManagement.RemoveFarmsOptimalLaunchGatewayFromStore. A false result from a name-based
 * removal produces a warning. The store and the roaming service are saved afterwards, and the
 * authentication service is not touched.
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
	/// Unregisters a gateway that is used for optimal launch of specified farms from a store
	/// </summary>
	[Cmdlet("Unregister", "STF" + Noun, ConfirmImpact = ConfirmImpact.Medium, SupportsShouldProcess = true)]
	[CmdletDescription("Unregister an optimal launch Gateway from a Store", "Unregister an optimal launch Gateway from a Store used for specified farm connections")]
	[CmdletRelatedCmdlets(typeof(UnRegisterStoreGateway), typeof(RegisterStoreGateway), typeof(RegisterStoreOptimalLaunchGateway))]
	[CmdletExample(ExampleName = "Remove Gateway by name", ExampleCommand = "$storeService = Get-STFStoreService\r\nUnRegister-STFStoreOptimalLaunchGateway -StoreService $storeService -GatewayName Netscaler10x",
				ExampleRemarks = "Remove the Gateway object by name")]
	[CmdletExample(ExampleName = "Remove Gateway by object", ExampleCommand = @"$storeService = Get-STFStoreService
$gateway = Get-STFRoamingGateway -Name Netscaler10x
UnRegister-STFStoreOptimalLaunchGateway -StoreService $storeService -Gateway $gateway", ExampleRemarks = "")]
	public class UnRegisterStoreOptimalLaunchGateway : SDKCmdletBase
	{
		private const string Noun = "StoreOptimalLaunchGateway";
		private const string GatewayNameParamSet = "GatewayNameParamSet";
		private const string GatewayObjectParamSet = "GatewayObjectParamSet";
		private const string GatewayAllParamSet = "GatewayAllParamSet";

		#region Parameters
	
		[ValidateNotNullOrEmpty]
		[Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, ParameterSetName = GatewayNameParamSet, HelpMessage = "Name of the gateway")]
		public string GatewayName { get; set; }

		
		[ValidateNotNullOrEmpty]
		[Parameter(Position = 2, Mandatory = true, ValueFromPipeline = true, ParameterSetName = GatewayObjectParamSet, HelpMessage = "Gateway object to register, either a Roaming or Store optimal gateway")]
		public ICommonGateway Gateway { get; set; }

		/// <summary>
		/// Unlike the name and object selectors, this switch is not bound from the pipeline.
		/// </summary>
		[Parameter(Position = 3, Mandatory = true, ValueFromPipeline = false, ParameterSetName = GatewayAllParamSet, HelpMessage = "Remove all Optimal Gateways")]
		public SwitchParameter AllOptimalGateways { get; set; }
		

		[ValidateNotNull]
		[Parameter(Position = 4, Mandatory = true, ValueFromPipeline = false, HelpMessage = "Store service to unregister from")]
		public StoreService StoreService { get; set; }

		#endregion

		protected override void ProcessRecord()
		{
			try
			{
				// The confirmation target is the cmdlet name, not the gateway, whichever parameter
				// set is used.
				if (!ShouldProcess(CmdletName))
				{
					return;

				}

				var roamingService = FrameworkManagement.GetRootConfigBasedFeatures(new RoamingServiceFactory(StoreService.SiteId)).First() as RoamingService;
				if (roamingService == null)
				{
					throw new Exception("Roaming service not found");
				}

				// Starts true so that the all-gateways branch, whose result is not captured, never
				// raises the not-found warning.
				var found = true;

				var roamingManagement = new RoamingManagement(FrameworkManagement);
				switch (ParameterSetName)
				{
					case GatewayNameParamSet:
						found = roamingManagement.RemoveFarmsOptimalLaunchGatewayFromStore(StoreService, roamingService, GatewayName);
						break;

					case GatewayAllParamSet:
						roamingManagement.RemoveFarmsOptimalLaunchGatewayFromStore(StoreService, roamingService);
						break;

					case GatewayObjectParamSet:
						// A gateway object is removed by its Name, not its Id, so it behaves the
						// same as passing that name to GatewayName.
						found = roamingManagement.RemoveFarmsOptimalLaunchGatewayFromStore(StoreService, roamingService, Gateway.Name);
						break;
				}

				// A gateway that is not found only causes a warning; execution continues and both
				// services are still saved.
				if (!found)
				{
					WriteWarning(Resources.GatewayNotFound);
				}

				StoreService.Save();
				roamingService.Save();
			}
			catch (Exception ex)
			{
				// The exception is logged and traced, then rethrown, so the failure ends the
				// command and both saves are skipped.
				LogException(ex, 7, 2854, false);
				TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, ex));
				throw;	
			}
		}
	}
}
