/*
 * Updates the settings of an existing store farm, found either by name in a given store or passed
 * as a farm object whose ParentService supplies the store. ProcessRecord first rejects the
 * cloud-only parameters while their feature toggle is off, then asks for confirmation. It then
 * checks the web and SaaS toggle and the FarmType, Servers and ServiceUrls combination before
 * resolving the farm. Next it copies each supplied setting onto the farm and replaces the server,
 * zone and service URL lists only when they are given. Finally it validates the store's farms and
 * saves; a failed validation becomes a warning, while other exceptions are logged and written as a
 * non-terminating error.
 */
using System;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Configuration.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.Stores.Properties;
using Obrotro.StoreFrontConfiguration.Model;
using Obrotro.StoreFront.ConfigurationManager;
using System.ServiceModel;
using Obrotro.StoreFront.ConfigurationManager.Client;
using System.ServiceModel.Description;
using Obrotro.StoreFront.Roaming.Common;
using System.Net;
using TransportType = Obrotro.StoreFront.Model.Store.TransportType;
using Resources = Obrotro.StoreFront.Stores.Properties.Resources;

namespace Obrotro.StoreFront.Stores.Farms
{
    [CmdletDescription(
        "Set the details of an exiting farm",
        "Set the details of an existing farm."
        )]
    [CmdletExample(
        ExampleName = "Reconfigure existing farm",
        ExampleCommand = @"$store = Get-STFStoreService
$farm = Get-STFStoreFarm -StoreService $storeService
Set-STFStoreFarm $farm -FarmType RalveVan -Port 80 -TransportType HTTP -Servers Xen1,Xen2",
        ExampleRemarks = "Reconfigure the settings on an existing farm."
        )]
    [CmdletRelatedCmdlets(
        typeof(AddStoreFarm),
        typeof(RemoveStoreFarm),
        typeof(GetStoreFarm)
        )]
    [Cmdlet(VerbsCommon.Set, "STFStoreFarm", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium)]
    public class SetStoreFarm : SDKCmdletBase
    {
        /// <summary>
        /// These are parameter set names; the farm and its store are resolved differently for each
        /// set in ProcessRecord.
        /// </summary>
        private const string InputObjectSet = "InputObject";
        private const string FarmNameSet = "FarmName";
        private const string Noun = "StoreFarm";

        /// <summary>
        /// Specifies the Farm object.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, ParameterSetName = InputObjectSet, HelpMessage = "The farm object to configure")]
        [Alias("InputObject")]
        [ValidateNotNullOrEmpty]
        public Farm Farm { get; set; }

        /// <summary>
        /// Specifies the services store.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, ParameterSetName = FarmNameSet, HelpMessage = "The Store service the farm options should be updated for")]
        [ValidateNotNull]
        public StoreService StoreService { get; set; }

        /// <summary>
        /// Specifies the name of the Farm.
        /// </summary>
        [Parameter(Position = 2, Mandatory = true, ValueFromPipeline = false, ParameterSetName = FarmNameSet, HelpMessage = "The name of the Farm to update")]
        [ValidateNotNullOrEmpty]
        public string FarmName { get; set; }

        /// <summary>
        /// This is an optional enum, so when it is omitted the property holds the enum's default
        /// value. The type compatibility checks in ProcessRecord read this property, not the farm's
        /// stored type.
        /// </summary>
        [Parameter(Position = 3, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The type of farm to be added. RalveVan or XenApp for example")]
        public FarmType FarmType { get; set; }

        /// <summary>
        /// The checks in ProcessRecord require this list exactly when FarmType is not NFuse.
        /// </summary>
        [Parameter(Position = 4, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The hostnames or IP addresses of the xml services")]
        [ValidateNotNullOrEmpty]
        public string[] Servers { get; set; }

        /// <summary>
        /// This is used only with NFuse farms. Supplying it for any other type, or while the web
        /// and SaaS apps toggle is off, is rejected.
        /// </summary>
        [Parameter(Position = 5, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The url to the service location used to provide web and SaaS apps via this farm.")]
        [ValidateNotNullOrEmpty]
        public string[] ServiceUrls { get; set; }

        /// <summary>
        /// This is a plain int, so an omitted value binds as 0; that is why the updates below
        /// identify each parameter by name as well as by value.
        /// </summary>
        [Parameter(Position = 6, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Service communication port")]
        public int Port { get; set; }

        [Parameter(Position = 7, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Type of transport to use. Http, Https, SSL for example")]
        public TransportType TransportType { get; set; }

        [Parameter(Position = 8, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The SSL Relay port")]
        public int SSLRelayPort { get; set; }

        [Parameter(Position = 9, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Round robin load balance the xml service servers")]
        public bool LoadBalance { get; set; }

        [Parameter(Position = 10, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Period of time to skip all xml service requests should all servers fail to respond")]
        public int AllFailedBypassDuration { get; set; }

        [Parameter(Position = 11, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Period of time to skip a server when is fails to respond")]
        public int BypassDuration { get; set; }

        [Parameter(Position = 12, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Period of time an ICA launch ticket is valid once requested on pre 7.0 XenApp and RalveVan farms")]
        public int TicketTimeToLive { get; set; }

        [Parameter(Position = 13, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Period of time a RADE launch ticket is valid once requested on pre 7.0 XenApp and RalveVan farms")]
        public int RadeTicketTimeToLive { get; set; }

        [Parameter(Position = 14, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Maximum number of servers within a single farm that can fail before aborting a request")]
        public int MaxFailedServersPerRequest { get; set; }

        /// <summary>
        /// The attribute is ValidateNotNull rather than NotNullOrEmpty, so an empty array is
        /// accepted here and passed on to the zone list.
        /// </summary>
        [Parameter(Position = 15, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The list of Zone names associated with the Store Farm")]
        [ValidateNotNull]
        public string[] Zones { get; set; }

        [Parameter(Position = 16, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Enable XML service endpoint validation")]
        public bool XMLValidationEnabled { get; set; }

        [Parameter(Position = 17, Mandatory = false, ValueFromPipeline = false, HelpMessage = "XML service endpoint validation shared secret")]
        public string XMLValidationSecret { get; set; }

        /// <summary>
        /// Product, RestrictPoPs and FarmGuid are plain strings copied onto the farm; only the
        /// first two are refused while the GWaaS toggle is off.
        /// </summary>
        [Parameter(Position = 18, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Cloud deployments only otherwise ignored. The product name of the farm configured")]
        public string Product { get; set; }

        [Parameter(Position = 19, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Cloud deployments only otherwise ignored. Restricts GWaaS traffic to the specified POP")]
        public string RestrictPoPs { get; set; }

        [Parameter(Position = 20, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Cloud deployments only otherwise ignored. A tag indicating the scope of the farm")]
        public string FarmGuid { get; set; }

        /// <summary>
        /// When this is set, the updated farm object is written to the pipeline after the save.
        /// </summary>
        [Parameter(Position = 21, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The resulting Store Farm")]
        public SwitchParameter PassThru { get; set; }

        protected override void ProcessRecord()
        {
            // This stays NotSpecified unless the farm name lookup below fails.
            ErrorCategory errorCategory = ErrorCategory.NotSpecified;

            try
            {
                // Reject the cloud-only parameters unless their feature is toggled on.
                if (!ToggleState.IsEnabled("StoreFrontGWaaS_Product_RestrictPop"))
                {
                    // This check runs before ShouldProcess, so -WhatIf combined with these
                    // parameters still fails while the toggle is off.
                    if (ParameterIsPresent("RestrictPoPs") || ParameterIsPresent("Product"))
                    {
                        throw new Exception(string.Format(Obrotro.StoreFront.ConfigurationManager.Properties.Resources.CmdletToggledOff, CmdletName));
                    }
                }

                // ShouldProcess returns false under -WhatIf or a declined prompt, and the farm is
                // then left untouched.
                if (!ShouldProcess(FarmName))
                {
                    return;
                }

                if (!ToggleState.IsEnabled("Obrotro.StoreFront.WebAndSaaSApps"))
                {
                    if (ParameterIsPresent("ServiceUrls"))
                    {
                        throw new ArgumentException("Use of the ServiceUrls parameter of this type are not supported in the current version.");
                    }
                    // NFuse farms depend on the same toggle as ServiceUrls, so both are refused
                    // together while it is off.
                    if (FarmType.Equals(FarmType.NFuse))
                    {
                        throw new ArgumentException("Farms of this type are not supported in the current version.");
                    }
                }

                // Exactly one of Servers and ServiceUrls must be given: ServiceUrls for NFuse
                // farms, Servers for every other type. For example, -FarmType RalveVan -Servers
                // Xen1 passes, while -FarmType RalveVan with -ServiceUrls throws. Because this
                // reads the FarmType property, a call that omits -FarmType is checked against the
                // enum's default value.
                if (FarmType.Equals(FarmType.NFuse))
                {
                    if (ParameterIsPresent("Servers"))
                    {
                        throw new ArgumentException("The \"Server\" parameter is not compatible with farms of this type.");
                    }
                    else if (!ParameterIsPresent("ServiceUrls"))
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
                    else if (!ParameterIsPresent("Servers"))
                    {
                        throw new ArgumentException("The \"Servers\" parameter must be supplied for farms of this type.");
                    }
                }

                if (ParameterSetName.Equals(FarmNameSet))
                {
                    // This takes the first farm whose name matches, ignoring case. The category is
                    // set before the throw so that the catch block reports ObjectNotFound.
                    Farm = StoreService.FarmsConfiguration.Farms.FirstOrDefault(frm => frm.FarmName.Equals(FarmName, StringComparison.OrdinalIgnoreCase));

                    if (Farm == null)
                    {
                        errorCategory = ErrorCategory.ObjectNotFound;
                        throw new Exception(string.Format(Resources.FarmNotFoundError, FarmName));
                    }
                }
                else if (ParameterSetName.Equals(InputObjectSet))
                {
                    // The store comes from the farm itself. An orphaned farm ends the call with a
                    // warning before any property is changed.
                    StoreService = Farm.ParentService;
                    if (StoreService == null)
                    {
                        WriteWarning(Resources.SetStoreFarmOrphanedFarmWarning);
                        return;
                    }
                }

                TraceLine(string.Format("{0}::Updating Farm '{1}' to Store '{2}'", CmdletName, FarmName, StoreService));
                // Each call gets the parameter name along with the bound value and the farm's
                // current value. The name is needed because an omitted int or bool still holds 0
                // or false, which by value alone looks the same as an explicit 0 or false.
                Farm.FarmType = GetParameterValueOrDefault<FarmType>("FarmType", FarmType, Farm.FarmType);
                Farm.LoadBalance = GetParameterValueOrDefault<bool>("LoadBalance", LoadBalance, Farm.LoadBalance);
                Farm.Port = GetParameterValueOrDefault<int>("Port", Port, Farm.Port);
                Farm.SSLRelayPort = GetParameterValueOrDefault<int>("SSLRelayPort", SSLRelayPort, Farm.SSLRelayPort);
                Farm.TransportType = GetParameterValueOrDefault<TransportType>("TransportType", TransportType, Farm.TransportType);
                Farm.AllFailedBypassDuration = GetParameterValueOrDefault<int>("AllFailedBypassDuration", AllFailedBypassDuration, Farm.AllFailedBypassDuration);
                Farm.BypassDuration = GetParameterValueOrDefault<int>("BypassDuration", BypassDuration, Farm.BypassDuration);
                Farm.TicketTimeToLive = GetParameterValueOrDefault<int>("TicketTimeToLive", TicketTimeToLive, Farm.TicketTimeToLive);
                Farm.RadeTicketTimeToLive = GetParameterValueOrDefault<int>("RadeTicketTimeToLive", RadeTicketTimeToLive, Farm.RadeTicketTimeToLive);
                Farm.MaxFailedServersPerRequest = GetParameterValueOrDefault<int>("MaxFailedServersPerRequest", MaxFailedServersPerRequest, Farm.MaxFailedServersPerRequest);
                Farm.Product = GetParameterValueOrDefault<string>("Product", Product, Farm.Product);
                Farm.RestrictPoPs = GetParameterValueOrDefault<string>("RestrictPoPs", RestrictPoPs, Farm.RestrictPoPs);
                Farm.FarmGuid = GetParameterValueOrDefault<string>("FarmGuid", FarmGuid, Farm.FarmGuid);
                Farm.XMLValidationEnabled = GetParameterValueOrDefault<bool>("XMLValidationEnabled", XMLValidationEnabled, Farm.XMLValidationEnabled);
                Farm.XMLValidationSecret = GetParameterValueOrDefault<string>("XMLValidationSecret", XMLValidationSecret, Farm.XMLValidationSecret);

                // List parameters replace the farm's list only when supplied.
                // SetCanonicalisedValues reports problems through its out string, which is shown
                // as a warning rather than stopping the update.
                if (ParameterIsPresent("Servers"))
                {
                    string warn;
                    Farm.Servers.SetCanonicalisedValues(Servers, out warn);
                    if (!string.IsNullOrEmpty(warn))
                    {
                        WriteWarning(warn);
                    }
                }

                if (ParameterIsPresent("Zones"))
                {
                    string warn;
                    Farm.Zones.SetCanonicalisedValues(Zones, out warn);
                    if (!string.IsNullOrEmpty(warn))
                    {
                        WriteWarning(warn);
                    }
                }

                if (ParameterIsPresent("ServiceUrls"))
                {
                    string warn;
                    Farm.ServiceUrls.SetCanonicalisedValues(ServiceUrls, out warn);
                    if (!string.IsNullOrEmpty(warn))
                    {
                        WriteWarning(warn);
                    }
                }

                if (StoreService != null)
                {
                    // Validation covers the store's whole farm list, not just this farm. A failure
                    // only produces a warning, and Save on the next line still runs.
                    HandleValidationFailureAsWarning(() => StoreService.FarmsConfiguration.Farms.Validate());
                    StoreService.Save();
                }

                // The farm is written after the save and carries the updated values.
                if (PassThru)
                {
                    WriteObject(Farm);
                }
            }
            catch (Exception ex)
            {
                LogException(ex, 4, 2854, false);
                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, ex));
                // The message embeds the caught exception through the SetFarmError format. The
                // category is ObjectNotFound only for a failed name lookup above, and NotSpecified
                // otherwise.
                WriteError(new ErrorRecord(new Exception(string.Format(Resources.SetFarmError, ex)), ex.GetType().FullName, errorCategory, null));
            }
        }

        /// <summary>
        /// Runs the given action and turns any exception it throws into a warning carrying the
        /// exception's message, so the caller continues as if the action had succeeded.
        /// </summary>
        private void HandleValidationFailureAsWarning(Action validationAction)
        {
            try
            {
                validationAction();
            }
            catch (Exception ex)
            {
                WriteWarning(ex.Message);
            }
        }
    }
}
