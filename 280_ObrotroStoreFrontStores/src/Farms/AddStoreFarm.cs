namespace Obrotro.StoreFront.Stores.Farms
{
    using System;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;
    using Obrotro.StoreFront.Stores.Cmdlets;
    using Obrotro.StoreFront.Stores.Properties;
    using Resources = Obrotro.StoreFront.Stores.Properties.Resources;

    /// <summary>
    /// Cmdlet to add a farm to a Store service
    /// </summary>
    [CmdletDescription("Add a farm to a Store", "Add a XenApp \\ RalveVan farm to the specified Store service.")]
    [CmdletExample(ExampleName = "Add a farm to the only Store service", ExampleCommand = "$store = Get-STFStoreService\r\nAdd-STFStoreFarm -StoreService $store -FarmName \"RalveVan75\" -FarmType RalveVan -Port 80 -TransportType HTTP -Servers Xen1", ExampleRemarks = "Adds the Xen1 RalveVan server to the RalveVan75 farm")]
    [CmdletExample(ExampleName = "Add a farm to the Store service at /Obrotro/Store", ExampleCommand = "$store = Get-STFStoreService -VirtualPath /Obrotro/Store\r\nAdd-STFStoreFarm -StoreService $store -FarmName \"RalveVan75\" -FarmType RalveVan -Port 80 -TransportType HTTP -Servers Xen1", ExampleRemarks = "Adds the Xen1 RalveVan server to the RalveVan75 farm")]
    [CmdletExample(ExampleName = "Copy a farm from the Store service at /Obrotro/Store1 to the Store service at /Obrotro/Store2", ExampleCommand = "$store1 = Get-STFStoreService -VirtualPath /Obrotro/Store1\r\n$farm = $store1.FarmsConfiguration.Farms[0]\r\n$store2 = Get-STFStoreService -VirtualPath /Obrotro/Store2\r\nAdd-STFStoreFarm -StoreService $store2 -Farm $farm", ExampleRemarks = "Adds a new farm to $store2 with the same properties as the first farm from $store1. The farm object ($farm) is not changed by this operation.")]
    [CmdletRelatedCmdlets(typeof(RemoveStoreFarm), typeof(GetStoreFarm))]
    [Cmdlet(VerbsCommon.Add, "STF" + Noun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    [OutputType(typeof(Farm))]
    public class AddStoreFarm : SDKCmdletBase
    {
        /// <summary>
        /// The parameter set name for when using the Farm parameter
        /// </summary>
        private const string InputObjectParamSet = "FarmObjectSet";

        /// <summary>
        /// The parameter set name for when using value parameters other than Farm
        /// </summary>
        private const string ValuesParamSet = "FarmValuesSet";

        /// <summary>
        /// AddStoreFarm use StoreFarm noun
        /// </summary>
        private const string Noun = "StoreFarm";

        #region Parameters

        /// <summary>
        /// Gets or sets Store service to configure the XenApp \ RalveVan farm for
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, ParameterSetName = InputObjectParamSet, HelpMessage = "The Farm object to add to the Store service")]
        [Alias("InputObject")]
        [ValidateNotNullOrEmpty]
        public Farm Farm { get; set; }

        /// <summary>
        /// Gets or sets Store service to configure the XenApp \ RalveVan farm for
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = false, HelpMessage = "Store service the farm will be added to")]
        [ValidateNotNull]
        public StoreService StoreService { get; set; }

        /// <summary>
        /// Gets or sets Name of the XenApp \ RalveVan farm
        /// </summary>
        [Parameter(Position = 2, Mandatory = true, ValueFromPipeline = false, ParameterSetName = ValuesParamSet, HelpMessage = "The friendly name of the farm")]
        [ValidateNotNullOrEmpty]
        public string FarmName { get; set; }

        /// <summary>
        /// Gets or sets type of the XenApp \ RalveVan farm
        /// </summary>
        [Parameter(Position = 3, Mandatory = true, ValueFromPipeline = false, ParameterSetName = ValuesParamSet, HelpMessage = "The type of farm to be added. RalveVan or XenApp for example")]
        public FarmType FarmType { get; set; }

        /// <summary>
        /// Gets or sets Server(s) to use in the XenApp \ RalveVan farm
        /// </summary>
        [Parameter(Position = 4, Mandatory = false, ValueFromPipeline = false, ParameterSetName = ValuesParamSet, HelpMessage = "The hostnames or IP addresses of the xml services")]
        [ValidateNotNullOrEmpty]
        public string[] Servers { get; set; }

        /// <summary>
        /// Gets or sets Server(s) to use in the XenApp \ RalveVan farm
        /// </summary>
        [Parameter(Position = 5, Mandatory = false, ValueFromPipeline = false, ParameterSetName = ValuesParamSet, HelpMessage = "The url to the service location used to provide web and SaaS apps via this farm.")]
        [ValidateNotNullOrEmpty]
        public string[] ServiceUrls { get; set; }

        /// <summary>
        /// Gets or sets the Port to communicate with the XenApp \ RalveVan farm
        /// </summary>
        [Parameter(Position = 6, Mandatory = false, ValueFromPipeline = false, ParameterSetName = ValuesParamSet, HelpMessage = "Service communication port")]
        public int Port { get; set; }

        /// <summary>
        /// Gets or sets the Transport type used to communicate with the XenApp \ RalveVan farm
        /// </summary>
        [Parameter(Position = 7, Mandatory = false, ValueFromPipeline = false, ParameterSetName = ValuesParamSet, HelpMessage = "Type of transport to use. Http, Https, SSL for example")]
        public TransportType TransportType { get; set; }

        /// <summary>
        /// Gets or sets the SSL Relay port the XenApp \ RalveVan farm
        /// </summary>
        [Parameter(Position = 8, Mandatory = false, ValueFromPipeline = false, ParameterSetName = ValuesParamSet, HelpMessage = "The SSL Relay port")]
        public int SSLRelayPort { get; set; }

        /// <summary>
        /// Gets or sets the Load balance mode of the XenApp \ RalveVan farm
        /// </summary>
        [Parameter(Position = 9, Mandatory = false, ValueFromPipeline = false, ParameterSetName = ValuesParamSet, HelpMessage = "Round robin load balance the xml service servers")]
        public bool LoadBalance { get; set; }

        /// <summary>
        /// Gets or sets the period of time servers are skipped if all servers fail
        /// </summary>
        [Parameter(Position = 10, Mandatory = false, ValueFromPipeline = false, ParameterSetName = ValuesParamSet, HelpMessage = "Period of time to skip all xml service requests should all servers fail to respond")]
        public int AllFailedBypassDuration { get; set; }

        /// <summary>
        /// Gets or sets period of time a server is skipped if a server fails
        /// </summary>
        [Parameter(Position = 11, Mandatory = false, ValueFromPipeline = false, ParameterSetName = ValuesParamSet, HelpMessage = "Period of time to skip a server when is fails to respond")]
        public int BypassDuration { get; set; }

        /// <summary>
        /// Gets or sets period of time an ICA launch ticket is valid
        /// </summary>
        [Parameter(Position = 10, Mandatory = false, ValueFromPipeline = false, ParameterSetName = ValuesParamSet, HelpMessage = "Period of time an ICA launch ticket is valid once requested on pre 7.0 XenApp and RalveVan farms")]
        public int TicketTimeToLive { get; set; }

        /// <summary>
        /// Gets or sets period of time a RADE launch ticket is valid
        /// </summary>
        [Parameter(Position = 13, Mandatory = false, ValueFromPipeline = false, ParameterSetName = ValuesParamSet, HelpMessage = "Period of time a RADE launch ticket is valid once requested on pre 7.0 XenApp and RalveVan farms")]
        public int RadeTicketTimeToLive { get; set; }

        /// <summary>
        /// Gets or sets Maximum number of servers that can fail in a single request
        /// </summary>
        [Parameter(Position = 14, Mandatory = false, ValueFromPipeline = false, ParameterSetName = ValuesParamSet, HelpMessage = "Maximum number of servers within a single farm that can fail before aborting a request")]
        public int MaxFailedServersPerRequest { get; set; }

        /// <summary>
        /// Gets or sets the Set of Zone names for the farm
        /// </summary>
        [Parameter(Position = 15, Mandatory = false, ValueFromPipeline = false, ParameterSetName = ValuesParamSet, HelpMessage = "The list of Zone names associated with the farm")]
        [ValidateNotNull]
        public string[] Zones { get; set; }

        /// <summary>
        /// Gets or sets the XML service endpoint validation requirement flag
        /// </summary>
        [Parameter(Position = 16, Mandatory = false, ValueFromPipeline = false, ParameterSetName = ValuesParamSet, HelpMessage = "Enable XML service endpoint validation")]
        public bool XMLValidationEnabled { get; set; }

        /// <summary>
        /// Gets or sets the XML service endpoint validation requirement secret
        /// </summary>
        [Parameter(Position = 17, Mandatory = false, ValueFromPipeline = false, ParameterSetName = ValuesParamSet, HelpMessage = "XML service endpoint validation shared secret")]
        public string XMLValidationSecret { get; set; }

        /// <summary>
        /// Gets or sets the product name of the farm
        /// </summary>
        [Parameter(Position = 18, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Cloud deployments only otherwise ignored. The product name of the farm configured")]
        public string Product { get; set; }

        /// <summary>
        /// Gets or sets the Gateway as a Service requests restriction PoP location
        /// </summary>
        [Parameter(Position = 19, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Cloud deployments only otherwise ignored. Restricts GWaaS traffic to the specified POP")]
        public string RestrictPoPs { get; set; }

        /// <summary>
        /// Gets or sets the Farm GUID configured
        /// </summary>
        [Parameter(Position = 20, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Cloud deployments only otherwise ignored. A tag indicating the scope of the farm")]
        public string FarmGuid { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to return the object added
        /// </summary>
        [Parameter(Position = 21, Mandatory = false, ValueFromPipeline = false, ParameterSetName = ValuesParamSet, HelpMessage = "The resulting Store service")]
        public SwitchParameter PassThru { get; set; }

        #endregion

        #region Method Implementations

        /// <summary>
        /// Actions to perform when a record is received by the cmdlet pipeline
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                if (!this.ShouldProcess(this.FarmName))
                {
                    return;
                }

                // While the web and SaaS apps toggle is off, PNAgent farms are rejected before any
                // other validation runs.
                if (!ToggleState.IsEnabled("Obrotro.StoreFront.WebAndSaaSApps"))
                {
                    // FarmType is bound only in the value parameter set. With a Farm object, this
                    // check and the ones below see the property's default value, not the type of
                    // the object being added.
                    if (this.FarmType.Equals(FarmType.NFuse))
                    {
                        throw new ArgumentException(@"Farms of this type are not supported in the current version.");
                    }
                }

                // PNAgent farms take ServiceUrls and never Servers. ServiceUrls is required only
                // in the value parameter set, because a Farm object supplies its own.
                if (this.FarmType.Equals(FarmType.NFuse))
                {
                    if (this.ParameterIsPresent("Servers"))
                    {
                        throw new ArgumentException(@"The ""Server"" parameter is not compatible with farms of this type.");
                    }
                    else if (!this.ParameterSetName.Equals(InputObjectParamSet) && !this.ParameterIsPresent("ServiceUrls"))
                    {
                        throw new ArgumentException(@"The ""ServiceUrls"" parameter must be supplied for farms of this type.");
                    }
                }
                else
                {
                    // Other farm types accept either Servers or ServiceUrls, but not both. In the
                    // value parameter set, at least one of them is required.
                    if (this.ParameterIsPresent("ServiceUrls") && this.ParameterIsPresent("Servers"))
                    {
                        throw new ArgumentException(@"Only one of the ""Servers"" or ""ServiceUrls"" parameter may be set for farms of this type.");
                    }
                    else if (!this.ParameterSetName.Equals(InputObjectParamSet) && !this.ParameterIsPresent("Servers") && !this.ParameterIsPresent("ServiceUrls"))
                    {
                        throw new ArgumentException(@"The ""Servers"" or ""ServiceUrls"" parameter must be supplied for farms of this type.");
                    }
                }

                Farm farmToAdd;

                if (this.ParameterSetName.Equals(InputObjectParamSet))
                {
                    TraceLine(string.Format("{0}::Adding Farm '{1}' to Store '{2}'", this.CmdletName, this.Farm.FarmName, this.StoreService));

                    this.WriteDebug("Using Farm InputObject parameter for adding a new Farm");
                    // The input farm is cloned, so adding it here never changes the caller's
                    // object, for example a farm copied from another store.
                    farmToAdd = this.Farm.Clone();
                }
                else
                {
                    TraceLine(string.Format("{0}::Adding Farm '{1}' to Store '{2}'", this.CmdletName, this.FarmName, this.StoreService));

                    this.WriteDebug("Using Farm value parameters for adding a new Farm");
                    // A new Farm supplies the default values. Each setting below replaces a
                    // default only when its parameter was actually given, because unbound ints and
                    // bools would otherwise read as 0 or false.
                    farmToAdd = new Farm(this.FarmName);

                    // Use the defaults from a new Farm object and override with any parameters
                    farmToAdd.FarmType = GetParameterValueOrDefault<FarmType>("FarmType",FarmType, farmToAdd.FarmType);
                    farmToAdd.LoadBalance = GetParameterValueOrDefault<bool>("LoadBalance", LoadBalance, farmToAdd.LoadBalance);
                    farmToAdd.Port = GetParameterValueOrDefault<int>("Port", this.Port, farmToAdd.Port);
                    farmToAdd.SSLRelayPort = GetParameterValueOrDefault<int>("SSLRelayPort", this.SSLRelayPort, farmToAdd.SSLRelayPort);
                    farmToAdd.TransportType = GetParameterValueOrDefault<TransportType>("TransportType", this.TransportType, farmToAdd.TransportType);
                    farmToAdd.AllFailedBypassDuration = GetParameterValueOrDefault<int>("AllFailedBypassDuration", this.AllFailedBypassDuration, farmToAdd.AllFailedBypassDuration);
                    farmToAdd.BypassDuration = GetParameterValueOrDefault<int>("BypassDuration", this.BypassDuration, farmToAdd.BypassDuration);
                    farmToAdd.TicketTimeToLive = GetParameterValueOrDefault<int>("TicketTimeToLive", this.TicketTimeToLive, farmToAdd.TicketTimeToLive);
                    farmToAdd.RadeTicketTimeToLive = GetParameterValueOrDefault<int>("RadeTicketTimeToLive", this.RadeTicketTimeToLive, farmToAdd.RadeTicketTimeToLive);
                    farmToAdd.MaxFailedServersPerRequest = GetParameterValueOrDefault<int>("MaxFailedServersPerRequest", this.MaxFailedServersPerRequest, farmToAdd.MaxFailedServersPerRequest);
                    // Product, RestrictPoPs and FarmGuid belong to no parameter set, so they can
                    // be bound with a Farm object too. They are applied only on this value path,
                    // however.
                    farmToAdd.RestrictPoPs = GetParameterValueOrDefault<string>("RestrictPoPs",this.RestrictPoPs,farmToAdd.RestrictPoPs);
                    farmToAdd.Product = GetParameterValueOrDefault<string>("Product", Product, farmToAdd.Product);
                    farmToAdd.FarmGuid = GetParameterValueOrDefault<string>("FarmGuid", FarmGuid, farmToAdd.FarmGuid);
                    farmToAdd.XMLValidationEnabled = GetParameterValueOrDefault<bool>("XMLValidationEnabled", this.XMLValidationEnabled, farmToAdd.XMLValidationEnabled);
                    farmToAdd.XMLValidationSecret = GetParameterValueOrDefault<string>("XMLValidationSecret", this.XMLValidationSecret, farmToAdd.XMLValidationSecret);

                    // Server names are canonicalised before they are stored. Any message produced
                    // while canonicalising is shown as a warning, and the add still goes ahead.
                    if (this.ParameterIsPresent("Servers"))
                    {
                        string message;

                        farmToAdd.Servers.SetCanonicalisedValues(this.Servers, out message);

                        if (!string.IsNullOrEmpty(message))
                        {
                            this.WriteWarning(message);
                        }
                    }

                    // Zones and ServiceUrls are canonicalised the same way, and their messages are
                    // likewise downgraded to warnings.
                    if (this.ParameterIsPresent("Zones"))
                    {
                        string message;

                        farmToAdd.Zones.SetCanonicalisedValues(this.Zones, out message);

                        if (!string.IsNullOrEmpty(message))
                        {
                            this.WriteWarning(message);
                        }
                    }

                    if (this.ParameterIsPresent("ServiceUrls"))
                    {
                        string message;

                        farmToAdd.ServiceUrls.SetCanonicalisedValues(this.ServiceUrls, out message);

                        if (!string.IsNullOrEmpty(message))
                        {
                            this.WriteWarning(message);
                        }
                    }
                }

                // The farm is added before the whole collection is validated, so clashes with
                // existing farms can be detected. A validation failure only raises a warning, and
                // the farm is still saved.
                this.StoreService.FarmsConfiguration.Farms.Add(farmToAdd);
                this.HandleValidationFailureAsWarning(() => this.StoreService.FarmsConfiguration.Farms.Validate());
                this.StoreService.Save();

                // PassThru exists only in the value parameter set. It returns the farm as it was
                // stored, not the caller's input.
                if (this.PassThru)
                {
                    this.WriteObject(farmToAdd);
                }
            }
            catch (Exception ex)
            {
                this.LogException(ex, CmdletConstants.Farms, CmdletConstants.StoreFrontCategory);

                TraceLine(string.Format("{0}::ProcessRecord Exception {1}", this.CmdletName, ex));
                // The message names the farm that failed (none was added) and keeps the original
                // exception as the inner exception.
                this.WriteError(new ErrorRecord(new Exception(string.Format(Resources.AddFarmError, string.Empty, this.FarmName ?? this.Farm.FarmName), ex), ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }

        // Runs a validation action and turns any exception it throws into a warning, so validation
        // never stops the save that follows.
        private void HandleValidationFailureAsWarning(Action validationAction)
        {
            try
            {
                validationAction.Invoke();
            }
            catch (Exception e)
            {
                this.WriteWarning(e.Message);
            }
        }
        #endregion
    }
}
