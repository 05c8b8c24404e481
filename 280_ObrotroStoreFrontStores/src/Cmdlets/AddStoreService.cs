/*
 * Creates a store service at an IIS virtual path within a site, optionally seeded with one farm,
 * as the PowerShell command Add-STFStoreService. ProcessRecord first checks that any supplied
 * authentication service is in the same site and asks ShouldProcess. It then validates how farm
 * type, Servers and ServiceUrls are combined and confirms the virtual path is free. Next it builds
 * the optional initial Farm from the bound parameters and passes everything to
 * StoreServiceInstaller. The new service is written to the pipeline; any exception, including the
 * validation ones, is logged, traced and reported as a non-terminating error instead of stopping
 * the pipeline.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.Model;
using System.Management.Automation.Runspaces;

using Obrotro.StoreFront.Configuration.Stores;
using System.ServiceModel;

using System.Xml;

using System.Web;
using Obrotro.DeliveryServices.Framework;
using Obrotro.DeliveryServices.Configuration;

using Microsoft.Win32;

using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.ConfigurationManager.Attributes;
using Obrotro.DeliveryServices.Logging.Interfaces;

namespace Obrotro.StoreFront.Stores.Cmdlets
{
	/// <summary>
	/// Creates a new StoreFront store service
	/// </summary>

	[Cmdlet(VerbsCommon.Add, "STF" + Noun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium)]
	[OutputType(typeof(StoreService))]

	[CmdletDescription("Creates a new StoreFront Store Service at the supplied IIS VirtualPath and optional SiteId.",
						"StoreFront stores aggregate desktops and applications, making them available to users. " +
						"Stores appear in Obrotro Receiver under users' accounts, so choose a VirtualPath " +
						"that gives users information about the content of the store.")]
	[CmdletExample(ExampleName = "Create a new Store", ExampleCommand = @"Add-STFStoreService -VirtualPath /Obrotro/Store -AuthenticationService $authenticationService -FarmName ""Controller"" -FarmType XenApp -Servers xenapp1, xenapp2", ExampleRemarks = "Creates a new Store using an existing Authentication Service")]
	[CmdletRelatedCmdlets(typeof(GetStoreService), typeof(RemoveStoreService), typeof(SetStoreService))]

	public class AddStoreService : SDKInstallCmdletBase
	{
		/// <summary>
		/// Joined with "STF" in the Cmdlet attribute, which gives the command name
		/// Add-STFStoreService.
		/// </summary>
		const string Noun = "StoreService";
		/// <summary>
		/// The farm type value that the checks in ProcessRecord treat as the kind using ServiceUrls
		/// instead of Servers; the bound FarmType is compared to it with Equals.
		/// </summary>
		const FarmType ServiceUrlsFarmType = (FarmType)4;
		/// <summary>
		/// Holds the installer's result; it is set only in ProcessRecord and written to the
		/// pipeline right after.
		/// </summary>
		StoreService storeService;

		/// <summary>
		/// Constructor
		/// </summary>
		public AddStoreService()
		{
			// Defaults are set here because PowerShell binding overwrites only the parameters
			// actually supplied. SiteId defaults to the framework's default IIS site, so an
			// AuthenticationService from another site fails the check in ProcessRecord unless
			// -SiteId is given to match.
			SiteId = FrameworkManagement.GetDefaultIISSiteID();
			Port = 80;
			SSLRelayPort = 443;
			LoadBalance = true;
		}

		/// <summary>
		/// The IIS VirtualPath
		/// </summary>

		[Parameter(Position = 0, Mandatory = true, ValueFromPipeline = false, HelpMessage = "The IIS VirtualPath at which the Store will be configured to be accessed by Receivers")]
		[ValidateNotNull]
		[ValidateVirtualPath]
		public string VirtualPath { get; set; }

		/// <summary>
		/// The IIS SiteId
		/// </summary>

		[Parameter(Position = 1, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The IIS Site to configure the Store Service within")]
		public long SiteId { get; set; }

		/// <summary>
		/// The AuthenticationService identifier
		/// </summary>

		[Parameter(Position = 2, Mandatory = true, ValueFromPipeline = true, ParameterSetName = "Authenticated", HelpMessage = "The StoreFront Authentication Service to use for authenticating users")]
		[ValidateNotNull]
		public AuthenticationService AuthenticationService { get; set; }

		/// <summary>
		/// Create an anonymous Store not requiring authentication
		/// </summary>

		[Parameter(Position = 3, Mandatory = true, ValueFromPipeline = false, ParameterSetName = "Anonymous", HelpMessage = "Anonymous Store not requiring authentication")]
		public SwitchParameter Anonymous { get; set; }

		/// <summary>
		/// The farm name
		/// </summary>

		[Parameter(Position = 4, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The Farm name to use for the supplied XenApp\\RalveVan servers")]
		[ValidateNotNull]
		public string FarmName { get; set; }

		/// <summary>
		/// The farm type
		/// </summary>

		[Parameter(Position = 5, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The type of farm being configured for the servers supplied")]
		public FarmType FarmType { get; set; }

		/// <summary>
		/// The farm list of computer names
		/// </summary>

		[Parameter(Position = 6, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The servers to configure for the initial XenApp\\RalveVan farm")]
		[ValidateNotNullOrEmptyAttribute()]
		public string[] Servers { get; set; }

		/// <summary>
		/// The farm list of service urls
		/// </summary>

		[Parameter(Position = 7, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The url to the service location used to provide web and SaaS apps via this farm.")]
		[ValidateNotNullOrEmptyAttribute()]
		public string[] ServiceUrls { get; set; }

		/// <summary>
		/// The farm XmlService port
		/// </summary>

		[Parameter(Position = 8, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The XML service port used for communicating with the XenApp\\RalveVan servers")]
		public int Port { get; set; }

		/// <summary>
		/// The farm transport type
		/// </summary>

		[Parameter(Position = 9, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The type of transport to use for the Xml service communication")]
		public TransportType TransportType { get; set; }

		/// <summary>
		/// The farm XmlServiceUseSslRelay port
		/// </summary>

		[Parameter(Position = 10, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The XenApp SSLRelay port used for the XML service. Only applicable to XenApp 6.5 servers and earlier")]
		public int SSLRelayPort { get; set; }

		/// <summary>
		/// The farm LoadBalance flag
		/// </summary>

		[Parameter(Position = 11, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Load balance the servers or use in failover order if specifying more than one")]
		public bool LoadBalance { get; set; }

		/// <summary>
		/// The farm AllFailedBypassDurationMinutes value
		/// </summary>

		[Parameter(Position = 12, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The period in minutes to wait before retrying communicating will all servers should they all fail.")]
		public int AllFailedBypassDuration { get; set; }

		/// <summary>
		/// The farm BypassDurationMinutes value
		/// </summary>

		[Parameter(Position = 13, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Time period in minutes to bypass a server when resources are unavailable")]
		public int BypassDuration { get; set; }

		/// <summary>
		/// The friendly name of the Store
		/// </summary>

		[Parameter(Position = 14, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Friendly name to identify the Store")]
		[ValidateNotNull]
		public string FriendlyName { get; set; }

		/// <summary>
		/// The initial farm associated zones
		/// </summary>

		[Parameter(Position = 15, Mandatory = false, ValueFromPipeline = false, HelpMessage = "List of Zone names associated with the initial XenApp\\RalveVan farm")]
		[ValidateNotNull]
		public string[] Zones { get; set; }

		/// <summary>
		/// The SQL connection string used for the Subscriptions database.
		/// </summary>

		[Parameter(Position = 16, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Specify the Sql Server connection string to use for the Subscriptions database")]
		[ValidateNotNull]
		public string ConnectionString { get; set; }

		/// <summary>
		/// Flags whether XML service endpoint validation is used
		/// </summary>
		[Parameter(Position = 17, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Enable XML service endpoint validation")]
		public bool XMLValidationEnabled { get; set; }

		/// <summary>
		/// The shared secret used by store to send to the XML service together with a timestamp for authenticating requests
		/// </summary>
		[Parameter(Position = 18, Mandatory = false, ValueFromPipeline = false, HelpMessage = "XML service endpoint validation shared secret")]
		public string XMLValidationSecret { get; set; }

		protected override void ProcessRecord()
		{
			using (CreateCmdletTracer(CmdletName))
			{
				try
				{
					// AuthenticationService is bound only in the Authenticated parameter set, so
					// for -Anonymous it is null and the check is skipped. Example: a service in
					// site 2 with SiteId left at a default of 1 throws here, and the catch below
					// turns it into an error record.
					if (AuthenticationService != null && AuthenticationService.SiteId != SiteId)
					{
						throw new Exception("Site Id for Authentication Service does not match Id specified.");
					}

					// This comes after the site check, so a site mismatch is reported even under
					// -WhatIf; a declined confirmation or -WhatIf returns before anything is
					// validated further or installed.
					if (!ShouldProcess(VirtualPath))
					{
						return;
					}

					// While the "Obrotro.StoreFront.WebAndSaaSApps" toggle is off, ServiceUrls
					// and the ServiceUrls farm type are refused outright. This check runs even
					// when FarmType was not passed.
					if (!ToggleState.IsEnabled("Obrotro.StoreFront.WebAndSaaSApps"))
					{
						if (ParameterIsPresent("ServiceUrls"))
						{
							throw new ArgumentException("Use of the ServiceUrls parameter of this type are not supported in the current version.");
						}
						// An enum left unbound holds its default value, so this comparison also
						// applies when -FarmType was never passed.
						if (FarmType.Equals(ServiceUrlsFarmType))
						{
							throw new ArgumentException("Farms of this type are not supported in the current version.");
						}
					}

					// The Servers/ServiceUrls cross-checks run only when -FarmType is passed
					// explicitly. Example: the ServiceUrls farm type together with -Servers a
					// throws; any other type without -Servers also throws.
					if (ParameterIsPresent("FarmType"))
					{
						if (FarmType.Equals(ServiceUrlsFarmType))
						{
							if (ParameterIsPresent("Servers"))
							{
								throw new ArgumentException("The \"Server\" parameter is not compatible with farms of this type.");
							}
							if (!ParameterIsPresent("ServiceUrls"))
							{
								throw new ArgumentException("The \"ServiceUrls\" parameter must be supplied for farms of this type.");
							}
						}
						else
						{
							if (ParameterIsPresent("ServiceUrls"))
							{
								throw new ArgumentException("The \"ServiceUrls\" parameter is not compatible with farms of this type.");
							}
							if (!ParameterIsPresent("Servers"))
							{
								throw new ArgumentException("The \"Servers\" parameter must be supplied for farms of this type.");
							}
						}
					}

					// Runs after all argument checks and before the installer is created, so a
					// path conflict stops the command before anything is installed.
					IisUtilities.VerifyVirtualPathFree(VirtualPath, SiteId);

					// Stays null unless FarmName is non-empty, Servers or ServiceUrls is set, and
					// -FarmType was passed explicitly; otherwise the store is created with no
					// farm. Example: -FarmName "Controller" -Servers a,b without -FarmType leaves
					// this null.
					Farm initialFarm = null;
					if (!string.IsNullOrEmpty(FarmName))
					{
						if (Servers != null || ServiceUrls != null)
						{
							if (ParameterIsPresent("FarmType"))
							{
								initialFarm = new Farm(FarmName)
								{
									FarmType = FarmType,
									LoadBalance = LoadBalance,
									Port = Port,
									SSLRelayPort = SSLRelayPort,
									TransportType = TransportType,
									XMLValidationEnabled = XMLValidationEnabled,
									XMLValidationSecret = XMLValidationSecret
								};
								// The durations overwrite the Farm's own defaults only when
								// passed, since an unbound int parameter would otherwise push 0
								// into the farm.
								initialFarm.AllFailedBypassDuration = GetParameterValueOrDefault("AllFailedBypassDuration", AllFailedBypassDuration, initialFarm.AllFailedBypassDuration);
								initialFarm.BypassDuration = GetParameterValueOrDefault("BypassDuration", BypassDuration, initialFarm.BypassDuration);

								// Because -FarmType is present in this branch, the checks above
								// ensure only one of Servers and ServiceUrls is non-null here.
								if (Servers != null)
								{
									initialFarm.Servers.AddRange(Servers);
								}

								if (ServiceUrls != null)
								{
									initialFarm.ServiceUrls.AddRange(ServiceUrls);
								}

								// Checked by presence; ValidateNotNull guarantees a bound Zones
								// array is not null.
								if (ParameterIsPresent("Zones"))
								{
									initialFarm.Zones.AddRange(Zones);
								}
							}
						}
					}

					TraceLine(string.Format("{0}::ProcessRecord VirtualPath: {1}, Site: {2}", CmdletName, VirtualPath, SiteId));

					StoreServiceInstaller installer = new StoreServiceInstaller(FrameworkManagement, CertificateManagement, SecurityGroupManagement, IisUtilities);

					// A missing or empty FriendlyName falls back to the name "Store".
					if (!string.IsNullOrEmpty(FriendlyName)) // specified name
						storeService = installer.AddStoreService(VirtualPath, AuthenticationService, SiteId, Anonymous, initialFarm, FriendlyName, ConnectionString);
					else
						storeService = installer.AddStoreService(VirtualPath, AuthenticationService, SiteId, Anonymous, initialFarm, "Store", ConnectionString);

					// The store is written before the completion trace, so it reaches the pipeline
					// even if tracing fails afterwards.
					WriteObject(storeService);

					TraceLine(string.Format("{0}::ProcessRecord Completed", CmdletName));
				}
				catch (Exception ex)
				{
					// The resulting error record wraps the original exception as its inner
					// exception and uses its full type name as the error id.
					LogException(ex, (short)1, (short)2854, false);
					TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, ex));
					WriteError(new ErrorRecord(
						new Exception(string.Format(Properties.Resources.NewStoreServiceError, ex.Message), ex), ex.GetType().FullName, ErrorCategory.NotSpecified, null));
				}
			}
		}
	}
}
