/*
 * Builds a Farm object from the cmdlet parameters and writes it to the pipeline; nothing here
 * saves it to a Store service. ProcessRecord first honours ShouldProcess. It then checks the farm
 * type against a feature toggle and enforces which of Servers and ServiceUrls may or must be
 * given. Next it copies each scalar setting onto a new Farm, and finally canonicalises the list
 * parameters, turning any message from that step into a warning. Any failure, including the
 * argument checks, is caught, logged, traced and reported as a non-terminating error record, so no
 * farm is written in that case.
 */
namespace Obrotro.StoreFront.Stores.Farms
{
    using System;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework.Commands;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;

    /// <summary>
    /// This cmdlet creates a new Farm object.
    /// </summary>
    [CmdletDescription("Create a new Farm", "Create a XenApp \\ RalveVan farm to be added to a Store service.")]
    [CmdletExample(
       ExampleName = "Create a farm to be added to a Store service",
       ExampleCommand = "New-STFStoreFarm -FarmName \"RalveVan75\" -FarmType RalveVan -Port 80 -TransportType HTTP -Servers Xen1",
       ExampleRemarks = "Adds the Xen1 RalveVan server to the RalveVan75 farm")]
    [CmdletRelatedCmdlets(typeof(RemoveStoreFarm), typeof(GetStoreFarm))]
    [Cmdlet(VerbsCommon.New, "STFStoreFarm", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    [OutputType(typeof(Farm))]
    public class NewStoreFarm : SDKCmdletBase
    {
        /// <summary>
        /// The noun for the cmdlet.
        /// </summary>
        private const string Noun = "StoreFarm";

        /// <summary>
        /// Gets or sets the farm name.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = false, HelpMessage = "The friendly name of the farm")]
        [ValidateNotNullOrEmpty()]
        public string FarmName
        {
            // ValidateNotNullOrEmpty makes PowerShell reject a null or empty name before
            // ProcessRecord runs; the name is both the ShouldProcess target and the Farm
            // constructor argument.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the farm type.
        /// </summary>
        [Parameter(Position = 2, Mandatory = true, ValueFromPipeline = false, HelpMessage = "The type of farm to be added. RalveVan or XenApp for example")]
        public FarmType FarmType
        {
            // Mandatory, and used in ProcessRecord to choose between the AppController rules and
            // the Servers-or-ServiceUrls rule for every other type.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the server names.
        /// </summary>
        [Parameter(Position = 3, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The hostnames or IP addresses of the xml services")]
        [ValidateNotNullOrEmpty()]
        public string[] Servers
        {
            // ValidateNotNullOrEmpty also rejects an empty array, so whenever Servers is bound it
            // carries at least one entry.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the service urls.
        /// </summary>
        [Parameter(Position = 4, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The url to the service location used to provide web and SaaS apps via this farm.")]
        [ValidateNotNullOrEmpty()]
        public string[] ServiceUrls
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the port.
        /// </summary>
        [Parameter(Position = 5, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Service communication port")]
        public int Port
        {
            // Left unbound this holds 0, the int default, which is why ProcessRecord passes the
            // Farm's own port as the fallback rather than assigning this value directly.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the transport type.
        /// </summary>
        [Parameter(Position = 6, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Type of transport to use. Http, Https, SSL for example")]
        public TransportType TransportType
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the ssl relay port.
        /// </summary>
        [Parameter(Position = 7, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The SSL Relay port")]
        public int SSLRelayPort
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to load balance.
        /// </summary>
        [Parameter(Position = 8, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Round robin load balance the xml service servers")]
        public bool LoadBalance
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the all failed bypass duration.
        /// </summary>
        [Parameter(Position = 9, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Period of time to skip all xml service requests should all servers fail to respond")]
        public int AllFailedBypassDuration
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the bypass duration.
        /// </summary>
        [Parameter(Position = 10, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Period of time to skip a server when is fails to respond")]
        public int BypassDuration
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the ticket time to live.
        /// </summary>
        [Parameter(Position = 11, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Period of time an ICA launch ticket is valid once requested on pre 7.0 XenApp and RalveVan farms")]
        public int TicketTimeToLive
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the rade ticket time to live.
        /// </summary>
        [Parameter(Position = 12, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Period of time a RADE launch ticket is valid once requested on pre 7.0 XenApp and RalveVan farms")]
        public int RadeTicketTimeToLive
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the maximum number of failed xml servers.
        /// </summary>
        [Parameter(Position = 13, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Maximum number of servers within a single farm that can fail before aborting a request")]
        public int MaximumFailedServersPerRequest
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the zone names.
        /// </summary>
        [Parameter(Position = 14, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The list of Zone names associated with the farm")]
        [ValidateNotNull()]
        public string[] Zones
        {
            // Only ValidateNotNull applies here, so an empty array is accepted and still reaches
            // SetCanonicalisedValues.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether XML service validation is enabled.
        /// </summary>
        [Parameter(Position = 15, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Enable XML service endpoint validation")]
        public bool XMLValidationEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the XML validation shared secret.
        /// </summary>
        [Parameter(Position = 16, Mandatory = false, ValueFromPipeline = false, HelpMessage = "XML service endpoint validation shared secret")]
        public string XMLValidationSecret
        {
            // There is no validation attribute, so a null or empty secret may be bound and is
            // passed to the farm like any other setting.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the product.
        /// </summary>
        [Parameter(Position = 17, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Cloud deployments only otherwise ignored. The product name of the farm configured")]
        public string Product
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the correct PoP.
        /// </summary>
        [Parameter(Position = 18, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Cloud deployments only otherwise ignored. Restricts GWaaS traffic to the specified POP")]
        public string RestrictPoPs
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the farm guid.
        /// </summary>
        [Parameter(Position = 19, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Cloud deployments only otherwise ignored. A tag indicating the scope of the farm")]
        public string FarmGuid
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to write the result out.
        /// </summary>
        [Parameter(Position = 20, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The resulting Store service")]
        public SwitchParameter PassThru
        {
            get;
            set;
        }

        /// <summary>
        /// Implements ProcessRecord method of the Cmdlet base.
        /// </summary>
        protected override void ProcessRecord()
        {
            // Everything, including the argument checks below, runs inside this try, so a failure
            // becomes an error record rather than a terminating exception.
            try
            {
                // Under -WhatIf, or when -Confirm is declined, ShouldProcess returns false and the
                // method returns before any validation, so no farm is built or written.
                if (!this.ShouldProcess(this.FarmName))
                {
                    return;
                }

                // While this toggle is off, AppController farms are rejected outright, before the
                // parameter rules that would otherwise apply to them.
                if (!ToggleState.IsEnabled("Obrotro.StoreFront.WebAndSaaSApps"))
                {
                    if (this.FarmType.Equals(FarmType.AppController))
                    {
                        // This ArgumentException, like the others below, is caught by the handler
                        // at the end of this method rather than reaching the caller.
                        throw new ArgumentException("Farms of this type are not supported in the current version.");
                    }
                }

                // AppController farms take only ServiceUrls: supplying Servers fails, and omitting
                // ServiceUrls fails.
                if (this.FarmType.Equals(FarmType.AppController))
                {
                    if (this.ParameterIsPresent("Servers"))
                    {
                        throw new ArgumentException("The \"Server\" parameter is not compatible with farms of this type.");
                    }

                    if (!this.ParameterIsPresent("ServiceUrls"))
                    {
                        throw new ArgumentException("The \"ServiceUrls\" parameter must be supplied for farms of this type.");
                    }
                }
                else
                {
                    // Every other type needs exactly one of the two lists. For example, -FarmType
                    // RalveVan -Servers Xen1 passes; giving neither list throws here, and giving
                    // both throws at the next check.
                    if (!this.ParameterIsPresent("Servers") && !this.ParameterIsPresent("ServiceUrls"))
                    {
                        throw new ArgumentException("The \"Servers\" or \"ServiceUrls\" parameter must be supplied for farms of this type.");
                    }

                    if (this.ParameterIsPresent("Servers") && this.ParameterIsPresent("ServiceUrls"))
                    {
                        throw new ArgumentException("Only one of the parmaters \"Servers\" or \"ServiceUrls\" may be supplied for farms of this type.");
                    }
                }

                // The constructor supplies the farm's starting values, which the calls below read
                // back as fallbacks.
                var farm = new Farm(this.FarmName);

                // Each call gets the parameter name, the bound property and the farm's current
                // value; with that current value as the fallback, an omitted -Port can leave the
                // farm's own port in place instead of the unbound 0.
                farm.FarmType = this.GetParameterValueOrDefault("FarmType", this.FarmType, farm.FarmType);
                farm.LoadBalance = this.GetParameterValueOrDefault("LoadBalance", this.LoadBalance, farm.LoadBalance);
                farm.Port = this.GetParameterValueOrDefault("Port", this.Port, farm.Port);
                farm.SSLRelayPort = this.GetParameterValueOrDefault("SSLRelayPort", this.SSLRelayPort, farm.SSLRelayPort);
                farm.TransportType = this.GetParameterValueOrDefault("TransportType", this.TransportType, farm.TransportType);
                farm.AllFailedBypassDuration = this.GetParameterValueOrDefault("AllFailedBypassDuration", this.AllFailedBypassDuration, farm.AllFailedBypassDuration);
                farm.BypassDuration = this.GetParameterValueOrDefault("BypassDuration", this.BypassDuration, farm.BypassDuration);
                farm.TicketTimeToLive = this.GetParameterValueOrDefault("TicketTimeToLive", this.TicketTimeToLive, farm.TicketTimeToLive);
                farm.RadeTicketTimeToLive = this.GetParameterValueOrDefault("RadeTicketTimeToLive", this.RadeTicketTimeToLive, farm.RadeTicketTimeToLive);
                // The parameter is named MaximumFailedServersPerRequest while the Farm property is
                // MaxFailedServersPerRequest, so the name string must match the parameter, not the
                // property.
                farm.MaxFailedServersPerRequest = this.GetParameterValueOrDefault("MaximumFailedServersPerRequest", this.MaximumFailedServersPerRequest, farm.MaxFailedServersPerRequest);
                farm.RestrictPoPs = this.GetParameterValueOrDefault("RestrictPoPs", this.RestrictPoPs, farm.RestrictPoPs);
                farm.Product = this.GetParameterValueOrDefault("Product", this.Product, farm.Product);
                farm.FarmGuid = this.GetParameterValueOrDefault("FarmGuid", this.FarmGuid, farm.FarmGuid);
                farm.XMLValidationEnabled = this.GetParameterValueOrDefault("XMLValidationEnabled", this.XMLValidationEnabled, farm.XMLValidationEnabled);
                farm.XMLValidationSecret = this.GetParameterValueOrDefault("XMLValidationSecret", this.XMLValidationSecret, farm.XMLValidationSecret);

                // List parameters are applied only when bound, so an omitted list leaves the
                // Farm's collection as the constructor created it.
                if (this.ParameterIsPresent("Servers"))
                {
                    string result;
                    // SetCanonicalisedValues reports through result; a non-empty result becomes a
                    // warning and the farm is still written.
                    farm.Servers.SetCanonicalisedValues(this.Servers, out result);
                    if (!string.IsNullOrEmpty(result))
                    {
                        // A warning does not stop the cmdlet; the Zones and ServiceUrls results
                        // below are reported the same way.
                        this.WriteWarning(result);
                    }
                }

                if (this.ParameterIsPresent("Zones"))
                {
                    string result;
                    farm.Zones.SetCanonicalisedValues(this.Zones, out result);
                    if (!string.IsNullOrEmpty(result))
                    {
                        this.WriteWarning(result);
                    }
                }

                if (this.ParameterIsPresent("ServiceUrls"))
                {
                    string result;
                    farm.ServiceUrls.SetCanonicalisedValues(this.ServiceUrls, out result);
                    if (!string.IsNullOrEmpty(result))
                    {
                        this.WriteWarning(result);
                    }
                }

                // Reached only after every check passed; the farm goes to the pipeline and nothing
                // here adds it to a Store service.
                this.WriteObject(farm);
            }
            catch (Exception e)
            {
                // The failure is logged under the Farms category, traced with the full exception
                // text, and then written as a non-terminating error whose id is the exception's
                // full type name, so processing continues with the next pipeline input.
                this.LogException(e, CmdletConstants.Farms, CmdletConstants.StoreFrontCategory);
                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord Exception {1}", this.CmdletName, e));
                this.WriteError(new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
