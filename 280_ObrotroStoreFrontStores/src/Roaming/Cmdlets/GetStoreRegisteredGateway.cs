/*
 * Lists the gateways of a Store service for Get-STFStoreRegisteredGateway, writing one
 * RegisteredGatewaySummary per gateway. For each store passed in or piped in, ProcessRecord
 * resolves three things: the roaming service for the store's site, the store's roaming service
 * record, and the store's account. It fails if any of them is missing. Each gateway on the store
 * is then paired with the account's remote access type and a default flag taken from the service
 * record.
 */
using System;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.ConfigurationManager.Factory;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Stores.Roaming.Cmdlets
{
	[CmdletDescription("Get the gateways for Store used for authentication", "Get the gateways that have been registered to a Store for authentication.")]
	[CmdletExample(ExampleName = "Get gateways for a Store", ExampleCommand = @"$storeService = Get-STFStoreService
Get-STFStoreRegisteredGateway -StoreService $storeService", ExampleRemarks = "Get gateways used for authentication for a Store.", ExampleOutput =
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
	[CmdletRelatedCmdlets(typeof(RegisterStoreGateway), typeof(UnRegisterStoreGateway))]
	[Cmdlet(VerbsCommon.Get, "STF" + Noun, ConfirmImpact = ConfirmImpact.Low, SupportsShouldProcess = false)]
	[OutputType(typeof(RegisteredGatewaySummary))]
	public class GetStoreRegisteredGateway : SDKCmdletBase
	{
		/// <summary>
		/// Joined with the "STF" prefix in the Cmdlet attribute, this gives the command name
		/// Get-STFStoreRegisteredGateway.
		/// </summary>
		private const string Noun = "StoreRegisteredGateway";
		#region Parameters

		[Parameter(Position = 0, ValueFromPipeline = true, Mandatory = true, HelpMessage = "The Store service from which to obtain the registered gateways.")]
		[ValidateNotNull]
		public StoreService StoreService { get; set; }

		#endregion

		protected override void ProcessRecord()
		{
			try
			{
				var roamingFactory = new RoamingServiceFactory(StoreService.SiteId);
				// First throws if the factory yields no features. The as-cast gives null when the
				// first feature is not a RoamingService, and the next check turns that null into
				// an error.
				var roamingService = FrameworkManagement.GetRootConfigBasedFeatures(roamingFactory).First() as RoamingService;
				if (roamingService == null)
				{
					throw new Exception("Roaming service not found");
				}

				var serviceRecord = roamingService.Roaming.ServiceRecords.GetServiceRecordsForStore(StoreService).FirstOrDefault();
				if (serviceRecord == null)
				{
					throw new Exception($"Service record not found for store {StoreService}.");
				}
				var account = roamingService.Roaming.Accounts.GetAccountForStore(StoreService);
				if (account == null)
				{
					throw new Exception($"Account record not found for store {StoreService}.");
				}

				foreach (var storeGw in StoreService.Gateways)
				{
					// If the service record holds exactly one gateway, every store gateway is
					// reported as the default. Otherwise the flag comes from the record entry
					// whose Reference equals the store gateway's Key, and it stays false when no
					// entry matches. For example, with two record entries where the one for key A
					// is marked Default, gateway A is true and any unmatched gateway is false.
					var isDefault = serviceRecord.Gateways.Count == 1;
					if (!isDefault)
					{
						var gatewayFromServiceRecord = serviceRecord.Gateways.FirstOrDefault(gw => gw.Reference.Equals(storeGw.Key));
						if (gatewayFromServiceRecord != null)
						{
							isDefault = gatewayFromServiceRecord.Default;
						}
					}

					var summary = new RegisteredGatewaySummary(storeGw, account.RemoteAccessType, isDefault);

					WriteObject(summary);
				} 
			}
			catch (Exception exception)
			{
				// Any failure, including the missing-record exceptions above, is logged, traced
				// and reported as a non-terminating error through WriteError. Later piped stores
				// are still processed, and summaries written before the failure stay in the
				// output.
				LogException(exception, 7, 2854, false);
				TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, exception));
				WriteError(new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null));
			}
		}
    }
}
