/*
 * Updates one existing gateway in the roaming service's global list and pushes the change out to
 * the Stores. ProcessRecord finds the live gateway by name or by the Id of a supplied object and
 * copies a supplied object's settings onto it. It then applies each individually bound parameter,
 * replaces the STA list when either STA parameter is present, and saves the roaming service.
 * RoamingManagement.UpdateGatewaySettingsForStore then applies the gateway to the Stores, the
 * supplied object is refreshed from the result, and -PassThru writes the updated gateway.
 */
using System;
using Obrotro.StoreFront.Model.Roaming;
using System.Management.Automation;
using Obrotro.StoreFront.ConfigurationManager.Attributes;
using System.Linq;
using PowerShell = System.Management.Automation.PowerShell;
using Obrotro.StoreFront.Roaming.Properties;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.StoreFront.Roaming.Cmdlets
{
    /// <summary>
    /// SetRoamingGateway Cmdlet to update a Gateway from Powershell
    /// </summary>
    [Cmdlet(VerbsCommon.Set, "STFRoamingGateway", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium)]
    [CmdletDescription("Update the settings on a Gateway",
                        "Update the settings of an existing Gateway from the global gateways list.")]
    [CmdletExample(ExampleName = "Update Gateway",
                    ExampleCommand = "Set-STFRoamingGateway -RoamingGateway $gateway -LogonType Domain",
                    ExampleRemarks = "Updates the Gateway to use Domain logon.")]
    [CmdletRelatedCmdlets(typeof(AddRoamingGateway), 
        typeof(GetRoamingGateway), typeof(RemoveRoamingGateway))]
    public class SetRoamingGateway : RoamingCmdletBase
    {
        /// <summary>
        /// This cmdlet's noun
        /// </summary>
        public const string Noun = "RoamingGateway";

        /// <summary>
        /// Parameter set names. "InputObject" is also offered as an alias of -Gateway, and
        /// ProcessRecord checks NameSet to choose the lookup.
        /// </summary>
        private const string InputObjectSet = "InputObject";
        private const string NameSet = "GatewayName";

        /// <summary>
        /// The Gateway to update
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, ParameterSetName = InputObjectSet, HelpMessage = "The gateway to update")]
        [Alias("InputObject")]
        [ValidateNotNull]
        public RoamingGateway Gateway { get; set; }

        /// <summary>
        /// Name for the Gateway
        /// </summary>
        [Parameter(Position = 2, Mandatory = true, ValueFromPipeline = true, ParameterSetName = NameSet, HelpMessage = "Name of Gateway to update")]
        [ValidateNotNullOrEmpty]
        public string Name { get; set; }

        /// <summary>
        /// The user logon type required for Gateway
        /// </summary>
        [Parameter(Position = 3, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The login type required and supported by the Gateway")]
        public GatewayLogonType LogonType { get; set; }

        /// <summary>
        /// The fallback logon type that is supported by the Gateway.
        /// </summary>
        [Parameter(Position = 4, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The login type to use when SmartCard fails")]
        public GatewayLogonType SmartCardFallbackLogonType { get; set; }

        /// <summary>
        /// The Gateway version
        /// </summary>
        [Parameter(Position = 5, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The Obrotro NetScaler Gateway version")]
        public GatewayVersion Version { get; set; }

        /// <summary>
        /// Gateway's Uri
        /// </summary>
        [Parameter(Position = 6, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The Gateway Url")]
        [ValidateNotNullOrEmpty]
        public Uri GatewayUrl { get; set; }

        /// <summary>
        /// The callback Url
        /// </summary>
        [Parameter(Position = 7, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The Gateway authentication call-back Url")]
        [ValidateNotNullOrEmpty]
        public Uri CallbackUrl { get; set; }

        /// <summary>
        /// Turns the session reliability flag on if true
        /// </summary>
        [Parameter(Position = 8, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Enable session reliability. Session Reliability keeps sessions active and on the user’s screen when network connectivity is interrupted. Users continue to see the application they are using until network connectivity resumes")]
        public bool SessionReliability { get; set; }
        
        /// <summary>
        /// Request tickets from two STAs
        /// </summary>
        [Parameter(Position = 9, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Request STA tickets from two STA servers (Requires two STA servers)")]
        public bool RequestTicketTwoSTAs { get; set; }

        /// <summary>
        /// Subnet IP address for this gateway
        /// </summary>
        [Parameter(Position = 10, Mandatory = false, ValueFromPipeline = false, HelpMessage = "IP address")]
        [ValidateIPV4SubnetAddress]
        [ValidateNotNullOrEmpty]
        public string SubnetIPAddress { get; set; }

        /// <summary>
        /// Secure Ticket Authority URLs
        /// </summary>
        [Parameter(Position = 11, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Secure Ticket Authority server Urls. The Secure Ticket Authority (STA) is responsible for issuing session tickets in response to connection requests for published resources on Virtual Apps and Desktops. These session tickets form the basis of authentication and authorization for access to published resources")]
        [ValidateNotNullOrEmpty]
        public Uri[] SecureTicketAuthorityUrls { get; set; }

        /// <summary>
        /// Outputs the updated Gateway
        /// </summary>
        [Parameter(Position = 12, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Output the updated Gateway")]
        public SwitchParameter PassThru { get; set; }

        /// <summary>
        /// The global GSLB URL
        /// </summary>
        [Parameter(Position = 13, Mandatory = false, ValueFromPipeline = false, HelpMessage = "An optional URL which corresponds to the GSLB domain used by multiple gateways")]
        [ValidateNotNull]
        public Uri GslbUrl { get; set; }

        /// <summary>
        /// Secure Ticket Authority objects
        /// </summary>
        [Parameter(Position = 14, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Secure Ticket Authority objects. The Secure Ticket Authority (STA) is responsible for issuing session tickets in response to connection requests for published resources on Virtual Apps and Desktops. These session tickets form the basis of authentication and authorization for access to published resources. This new parameter is added to enable the secure sta endpoint feature, and is encouraged to be used, and for backward compatibility we still support the SecureTicketAuthorityUrls parameter.")]
        [ValidateNotNullOrEmpty]
        public SecureTicketAuthorityUrl[] SecureTicketAuthorityObjs { get; set; }
        
        /// <summary>
        /// Executed on process record
        /// </summary>
        protected override void ProcessRecord()
        {
            // Remains NotSpecified unless the gateway is not found, in which case the catch block
            // reports ObjectNotFound.
            var category = ErrorCategory.NotSpecified;
            try
            {
                // A declined confirmation or -WhatIf returns before any lookup, change or save.
                if (!ShouldProcess(Name))
                    return;

                RoamingGateway gateway;
                if (ParameterSetName.Equals(NameSet))
                {
                    // The name lookup ignores case and takes the first match.
                    gateway = RoamingService.Roaming.Gateways.FirstOrDefault(gw => gw.Name.Equals(Name, StringComparison.OrdinalIgnoreCase));
                }
                else
                {
                    // A supplied gateway is matched by Id, ignoring case, so the edits go to the
                    // entry in the loaded configuration rather than to the supplied object.
                    gateway = RoamingService.Roaming.Gateways.FirstOrDefault(gw => gw.Id.Equals(Gateway.Id, StringComparison.OrdinalIgnoreCase));
                }

                // Both lookups fail the same way, and the error message is formatted with Name,
                // which holds the given name in the name set.
                if (gateway == null)
                {
                    category = ErrorCategory.ObjectNotFound;
                    throw new Exception(string.Format(Resources.GatewayNotFoundError, Name));
                }
                
                // update the Gateway global object
                if (Gateway != null)
                    gateway.UpdateFrom(Gateway);

                // update the individual settings if defined
                gateway.CallbackUrl = GetParameterValueOrDefault("CallbackUrl", CallbackUrl, gateway.CallbackUrl);
                // Like the CallbackUrl line above, these run after UpdateFrom, so a parameter
                // given together with -Gateway overrides the value taken from that object. Each
                // call passes the bound parameter name, the new value, and the gateway's current
                // value as the default.
                gateway.Version = GetParameterValueOrDefault("Version", Version, gateway.Version);
                // The string names the cmdlet parameter, not the gateway property: LogonType feeds
                // Logon, and SmartCardFallbackLogonType feeds SmartCardFallback.
                gateway.Logon = GetParameterValueOrDefault("LogonType", LogonType, gateway.Logon);
                gateway.SmartCardFallback = GetParameterValueOrDefault("SmartCardFallbackLogonType", SmartCardFallbackLogonType, gateway.SmartCardFallback);
                // GatewayUrl maps onto Location, and on the next line GslbUrl maps onto
                // GslbLocation.
                gateway.Location = GetParameterValueOrDefault("GatewayUrl", GatewayUrl, gateway.Location);
                gateway.GslbLocation = GetParameterValueOrDefault("GslbUrl", GslbUrl, gateway.GslbLocation);
                // SessionReliability and RequestTicketTwoSTAs are plain bools, so passing the
                // current value as the default keeps an unbound flag from being read as false.
                gateway.SessionReliability = GetParameterValueOrDefault("SessionReliability", SessionReliability, gateway.SessionReliability);
                gateway.RequestTicketTwoStas = GetParameterValueOrDefault("RequestTicketTwoSTAs", RequestTicketTwoSTAs, gateway.RequestTicketTwoStas);
                // SubnetIPAddress has already passed the IPv4 subnet validation attribute when it
                // is bound.
                gateway.IpAddress = GetParameterValueOrDefault("SubnetIPAddress", SubnetIPAddress, gateway.IpAddress);
                // The STA list is cleared once, before either parameter adds to it, so giving both
                // parameters combines them. For example, two Urls and one object yield three
                // entries, while giving neither parameter leaves the list as it was.
                if (ParameterIsPresent("SecureTicketAuthorityUrls") || ParameterIsPresent("SecureTicketAuthorityObjs"))
                {
                    gateway.SecureTicketAuthorityUrls.Clear();
                }
                if (ParameterIsPresent("SecureTicketAuthorityUrls"))
                {
                    gateway.SecureTicketAuthorityUrls.AddRange(SecureTicketAuthorityUrls.Select(sta => new SecureTicketAuthorityUrl(sta.AbsoluteUri, false, "")));                                        
                }
                if (ParameterIsPresent("SecureTicketAuthorityObjs"))
                {
                    // Objects are appended as given, after any entries made from
                    // SecureTicketAuthorityUrls.
                    gateway.SecureTicketAuthorityUrls.AddRange(SecureTicketAuthorityObjs);
                }

                // The roaming service is saved before the Store update, so if
                // UpdateGatewaySettingsForStore throws, the gateway change is already saved while
                // the error is still reported.
                RoamingService.Save();

                var roamingManagement = new RoamingManagement(FrameworkManagement);
                // Store settings are derived from the updated gateway after the save.
                roamingManagement.UpdateGatewaySettingsForStore(gateway, RoamingService);
                // Copies the result back onto the supplied object, so a caller holding that object
                // sees the new settings. In the name set there is no such object.
                if (Gateway != null)
                    Gateway.UpdateFrom(gateway);
                // With -PassThru, the live gateway from the configuration is written, not the
                // supplied object.
                if (PassThru)
                    WriteObject(gateway);
            }
            catch (Exception e)
            {
                // Logged under the gateway error code. The UpdateGatewayError resource wraps the
                // full exception text.
                LogException(e, CmdletConstants.GatewayError, CmdletConstants.StoreFrontCategory);
                DeliveryServices.Framework.Commands.Abstractions.DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, e));
                WriteError(new ErrorRecord(
                    new Exception(string.Format(Resources.UpdateGatewayError, e)),
                    e.GetType().FullName, category, null));
            }
        }
    }
}
