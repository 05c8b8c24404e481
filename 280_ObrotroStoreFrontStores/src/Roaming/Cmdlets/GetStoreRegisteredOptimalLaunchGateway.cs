/*
 * Outputs the optimal launch gateway entries held on a Store service for
 * Get-STFStoreRegisteredOptimalLaunchGateway, writing one pipeline object per entry. Unlike the
 * registered gateway query, it reads only the StoreService object it is given and does not look up
 * the roaming service or any account.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Stores.Roaming.Cmdlets
{
	[Cmdlet(VerbsCommon.Get, "STF" + Noun, ConfirmImpact = ConfirmImpact.Low, SupportsShouldProcess = false)]
	[OutputType(typeof(OptimalGatewayForFarms))]
	[CmdletDescription("Get the optimal launch gateways for Store", "Get the optimal launch gateways that have been registered to a Store.")]
	[CmdletRelatedCmdlets(typeof(RegisterStoreOptimalLaunchGateway), typeof(UnRegisterStoreOptimalLaunchGateway))]
	[CmdletExample(ExampleName = "Get all Store optimal launch gateways", ExampleCommand = "$storeService = Get-STFStoreService\r\nGet-STFStoreRegisteredOptimalLaunchGateway -StoreService $storeService",
				ExampleRemarks = "Get all optimal gateways registered to a store.", ExampleOutput =
@"
EnabledOnDirectAccess     : False
Farms                     : {}
NeverLaunchThroughGateway : False
Id                        : 9ecdb90c-3bf8-4d77-9401-4a39584ae882
Name                      : Netscaler9
IPAddress                 : 255.255.240.0
SessionReliability        : True
RequestTicketTwoSTAs      : True
Hostnames                 : {https://gateway.example/}
SecureTicketAuthorityUrls : {https://XA1/scripts/ctxsta.dll}
StasBypassDuration        : 01:00:00
StasUseLoadBalancing      : False
AuthenticationCapable     : True
HDXRoutingCapable         : True")]
	public class GetStoreRegisteredOptimalLaunchGateway : SDKCmdletBase
	{
		private const string Noun = "StoreRegisteredOptimalLaunchGateway";

		#region Parameters

		[Parameter(Position = 0, ValueFromPipeline = true, Mandatory = true, HelpMessage = "The Store service from which to get the gateways")]
		[ValidateNotNull]
		public StoreService StoreService { get; set; }

		#endregion

		protected override void ProcessRecord()
		{
			try
			{
				// Each entry of OptimalGatewaysForFarms is passed to WriteObject on its own, so a
				// store with three entries produces three output objects.
				StoreService.OptimalGatewaysForFarms.ForEach(WriteObject);
			}
			catch (Exception exception)
			{
				// A failure is logged and traced, then reported as a non-terminating error with
				// category InvalidData, so the next piped store is still handled.
				LogException(exception, 7, 2854, false);
				TraceLine("{0}::ProcessRecord Exception {1}", CmdletName, exception);
				WriteError(new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.InvalidData, null));
			}
		}
	}
}
