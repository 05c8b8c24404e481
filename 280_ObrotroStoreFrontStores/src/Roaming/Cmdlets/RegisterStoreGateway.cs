/*
 * Two PowerShell cmdlets register gateways on a store. RegisterStoreGateway finds the roaming
 * service for the store's site and the store's authentication service, passes them to
 * RoamingManagement.AddGatewayToStore, and then saves the store, roaming and authentication
 * services. RegisterStoreOptimalLaunchGateway first checks the farm, zone and parameter-set input,
 * then calls AddOptimalLaunchGatewayToStore and saves the store and roaming services. Failures in
 * either cmdlet are logged, traced and written as non-terminating error records rather than
 * thrown.
 */
using Obrotro.StoreFront.PowerShellHelp.Attributes;

using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.ConfigurationManager.Factory;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.PowerShellHelp.HelpClasses;
using Obrotro.StoreFront.Roaming;
using Obrotro.StoreFrontConfiguration.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;

namespace Obrotro.StoreFront.Stores.Roaming.Cmdlets
{
	[CmdletDescription("Register an authentication Gateway with a Store",
	"Register an authentication Gateway with the Store for use when users access StoreFront from the internet.")]
	[CmdletExample(
		ExampleName = "Register a gateway",
		ExampleCommand = "$gateway9 = Get-STFRoamingGateway -Name Netscaler9\r\n$storeService = Get-STFStoreService\r\nRegister-STFStoreGateway -Gateway $gateway9 -StoreService $storeService -DefaultGateway -UseFullVpn",
		ExampleRemarks = "Get the Gateway \"Netscaler9\" from the global list and register it to the only Store for full VPN access.")]
	[CmdletRelatedCmdlets (typeof (RegisterStoreOptimalLaunchGateway), typeof (UnRegisterStoreOptimalLaunchGateway), typeof (UnRegisterStoreGateway))]
	[Cmdlet(VerbsLifecycle.Register, "STF" + Noun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
	public class RegisterStoreGateway : SDKCmdletBase
	{
		/// <summary>
		/// Combined with the verb, this gives the cmdlet name Register-STFStoreGateway.
		/// </summary>
		private const string Noun = "StoreGateway";

		/// <summary>
		/// The Gateway
		/// </summary>
		[Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "Gateway to register")]
		[ValidateNotNull]
		public RoamingGateway Gateway { get; set; }

        /// <summary>
        /// The Store service
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = false, HelpMessage="Store to register Gateway with")]
		[ValidateNotNull]
		public StoreService StoreService { get; set; }

        /// <summary>
        /// Default Gateway
        /// </summary>
        [Parameter(Position = 3, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Use this Gateway as the default if more than one is defined")]
		public SwitchParameter DefaultGateway { get; set; }

        /// <summary>
        /// Full VPN access
        /// </summary>
        [Parameter(Position = 4, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Use full VPN access when accessing the Store through this Gateway")]
		public SwitchParameter UseFullVpn { get; set; }

		/// <summary>
		/// Passed parameters
		/// </summary>
		protected override void ProcessRecord()
		{
			try
			{
				// Under -WhatIf, or when the user declines confirmation, the cmdlet returns before
				// any lookup or change.
				if (!ShouldProcess(string.Format("Gateways: {0}", Gateway.Name)))
				{
					return;
				}

				// First() throws when the site has no roaming feature, and the catch below reports
				// it; the null check only covers a result that is not a RoamingService.
				RoamingService roamingService = FrameworkManagement.GetRootConfigBasedFeatures(new RoamingServiceFactory(StoreService.SiteId)).First() as RoamingService;
				if (roamingService == null)
				{
					throw new Exception("Roaming service not found");
				}

				StoreManagement storeManagement = new StoreManagement(FrameworkManagement);
				AuthenticationService authenticationService = storeManagement.GetStoreAuthenticationService(StoreService);
				if (authenticationService == null)
				{
					// The message formats the StoreService object with its ToString.
					throw new Exception(string.Format("Store '{0}' Authentication service not found", StoreService));
				}

				RoamingManagement roamingManagement = new RoamingManagement(FrameworkManagement);
				// The switch parameters are cast to bool, so an absent switch passes false.
				roamingManagement.AddGatewayToStore(StoreService, authenticationService, roamingService, Gateway, (bool)DefaultGateway, (bool)UseFullVpn);
				// Saves run one after another after the in-memory change; if a later Save fails,
				// the earlier ones stay persisted.
				StoreService.Save();
				roamingService.Save();
				authenticationService.Save();
			}
			catch (Exception ex)
			{
				// No exception leaves the cmdlet: the error record lets the pipeline go on with
				// later input objects.
				LogException(ex, (short)ErrorCategory.InvalidOperation, CmdletConstants.StoreFrontCategory, false);
				TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, ex));
				WriteError(new ErrorRecord(new Exception(string.Format(Properties.Resources.RegisterGatewayError, ex)), ex.GetType().FullName, ErrorCategory.NotSpecified, null));
			}
		}
	}

	[CmdletDescription("Register a launch Gateway with a Store",
	"Configure optimal NetScaler Gateway routing to optimize the handling of ICA connection routing from the HDX engine to published resources such as RalveVan VDAs or XenApp or RalveVan published applications using StoreFront. Typically, the optimal gateway for a site is collocated in the same geographical location. Optionally configure a farm or farms to never use a gateway, \"UseNoOptimalGateway\".",
	Notes = "When an existing Optimal gateway registration requires an update to include additional farms then it must be unregistered using UnRegister-STFStoreOptimalLaunchGateway -Gateway $gateway and then re-registered with the new list of farms / zones.")]
	[CmdletRelatedCmdlets (typeof (UnRegisterStoreGateway), typeof (RegisterStoreGateway), typeof (UnRegisterStoreOptimalLaunchGateway))]
	[Cmdlet(VerbsLifecycle.Register, "STF" + Noun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
	public class RegisterStoreOptimalLaunchGateway : SDKCmdletBase
	{
		/// <summary>
		/// Combined with the verb, this gives Register-STFStoreOptimalLaunchGateway.
		/// </summary>
		private const string Noun = "StoreOptimalLaunchGateway";
		/// <summary>
		/// Gateway belongs only to OptimalGatewayParamSet, and NeverLaunchThroughGateway only to
		/// this set, because both are mandatory in their own sets; FarmName and ZoneName are
		/// accepted in either set.
		/// </summary>
		private const string NullOptimalGatewayParamSet = "NullOptimalGatewayParamSet";
		private const string OptimalGatewayParamSet = "OptimalGatewayParamSet";

		/// <summary>
		/// The Gateway
		/// </summary>
		[Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, ParameterSetName = OptimalGatewayParamSet, HelpMessage = "Gateway to register")]
		[ValidateNotNullOrEmpty]
		public RoamingGateway Gateway { get; set; }

		/// <summary>
		/// The switch that indicates never launch through gateway
		/// </summary>
		[Parameter(Position = 1, Mandatory = true, ValueFromPipeline = false, ParameterSetName = NullOptimalGatewayParamSet, HelpMessage = "Use no Gateway for the Farms specified")]
		[ValidateNotNullOrEmpty]
		public SwitchParameter NeverLaunchThroughGateway { get; set; }

		/// <summary>
		/// The Farm name use this Gateway for
		/// </summary>
		[Parameter(Position = 2, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Farms to use the Gateway for")]
		[ValidateNotNullOrEmpty]
		public string[] FarmName { get; set; }

		/// <summary>
		/// The Zone name use this Gateway for
		/// </summary>
		[Parameter(Position = 3, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Zones to use the Gateway for")]
		[ValidateNotNullOrEmpty]
		public string[] ZoneName { get; set; }

		/// <summary>
		///  Enable gateway rereouting internal user connections
		/// </summary>
		[Parameter(Position = 4, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Route connections through the Gateway when users are on the internal network")]
		public SwitchParameter EnabledOnDirectAccess { get; set; }

		/// <summary>
		/// Store Service
		/// </summary>
		[Parameter(Position = 5, Mandatory = true, ValueFromPipeline = false, HelpMessage = "Route connections through the Gateway when users are on the internal network")]
		[ValidateNotNull]
		public StoreService StoreService { get; set; }

		/// <summary>
		/// Passed parameters
		/// </summary>
		protected override void ProcessRecord()
		{
			try
			{
				// At least one of ZoneName or FarmName must be given, and both are allowed
				// together.
				if (ZoneName == null && FarmName == null)
				{
					throw new ParameterBindingException("ZoneName or FarmName are required.");
				}

				// HDX routing capability is checked only when a real gateway is being registered.
				if (ParameterSetName.Equals(OptimalGatewayParamSet) && !Gateway.HdxRoutingCapable)
				{
					throw new Exception("Gateway must support HDX routing.");
				}

				if (ParameterSetName.Equals(OptimalGatewayParamSet) &&
					!ShouldProcess(string.Format("Gateway: {0}", Gateway.Name)))
				{
					return;
				}

				// The no-gateway set asks for confirmation using the farm list, since it has no
				// gateway name to show.
				if (ParameterSetName.Equals(NullOptimalGatewayParamSet) &&
					!ShouldProcess(string.Format("UseNoOptimalGateway: {0}", FarmName.ToArrayString(","))))
				{
					return;
				}

				if (FarmName != null)
				{
					// Every requested farm must exist in the store's farm configuration, compared
					// case-insensitively; for example, with "FarmA" configured, "farma" passes and
					// "FarmB" throws. The error text uses Gateway?.Name because Gateway is null in
					// the no-gateway set.
					List<string> farms = StoreService.FarmsConfiguration.Farms.Select(frm => frm.FarmName).ToList();
					if (FarmName.Except(farms, StringComparer.OrdinalIgnoreCase).Any())
					{
						throw new Exception(string.Format(Properties.Resources.OptimalFarmNonExistentFarmsError, Gateway?.Name));
					}
				}

				// As in RegisterStoreGateway, First() throws when the site has no roaming feature.
				RoamingService roamingService = FrameworkManagement.GetRootConfigBasedFeatures(new RoamingServiceFactory(StoreService.SiteId)).First() as RoamingService;
				if (roamingService == null)
				{
					throw new Exception("Roaming service not found.");
				}

				var roamingManagement = new RoamingManagement(FrameworkManagement);
				// The arrays are copied to lists and null stays null; in the no-gateway set
				// Gateway is null and the switch carries the intent.
				roamingManagement.AddOptimalLaunchGatewayToStore(StoreService, roamingService, Gateway, FarmName == null ? null : FarmName.ToList(),
					ZoneName == null ? null : ZoneName.ToList(), NeverLaunchThroughGateway, EnabledOnDirectAccess);
				// Only the store and roaming services are saved, because the authentication
				// service is not involved in optimal launch routing.
				StoreService.Save();
				roamingService.Save();
			}
			catch (Exception ex)
			{
				// Reporting matches RegisterStoreGateway, except that a different resource string
				// is used for the message.
				LogException(ex, (short)ErrorCategory.InvalidOperation, CmdletConstants.StoreFrontCategory, false);
				TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, ex));
				WriteError(new ErrorRecord(new Exception(string.Format(Properties.Resources.RegisterOptimalGatewayError, ex)), ex.GetType().FullName, ErrorCategory.NotSpecified, null));
			}
		}
	}
}
