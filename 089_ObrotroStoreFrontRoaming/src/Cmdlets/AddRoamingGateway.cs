/*
 * Adds one gateway to the roaming service's global gateway list and saves it. ProcessRecord works
 * from one of two parameter sets. With InputObject, a ready RoamingGateway object is added as
 * given. With Properties, a new gateway is built from the individual parameters under a freshly
 * generated GUID identifier. Entries from the two STA parameters are then appended to the
 * gateway's STA list, the gateway is added to RoamingService.Roaming.Gateways, and
 * RoamingService.Save writes the change. Any exception is logged, traced and reported as a
 * non-terminating error, so a pipeline of inputs carries on with the next record.
 */
using System;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.ConfigurationManager.Attributes;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.Roaming.Properties;

namespace Obrotro.StoreFront.Roaming.Cmdlets
{
    /// <summary>
    /// Add a new Gateway for Remote Access
    /// </summary>
    [CmdletDescription("Add a new Gateway that can be used for remote access and authentication.", "Add a new Gateway to the global gateway list. Gateways for remote access and authentication are added to Stores from the globally managed list.")]
    [CmdletExample(ExampleName = "Add Version 10x Gateway",
        ExampleCommand = "Add-STFRoamingGateway -Name \"Netscaler10x\" -LogonType Domain -Version Version10_0_69_4 -GatewayUrl https://gateway.example -CallbackUrl https://gateway.example/callback -SessionReliability:$true -RequestTicketTwoSTAs:$true -SubnetIPAddress 10.80.5.170 -SecureTicketAuthorityUrls https://XenApp1STA,https://XenApp2STA -SecureTicketAuthorityObjs $StaObj1,$StaObj2 -PassThru",
        ExampleRemarks = "Add a version 10 or greater Gateway."
        )]
    [CmdletExample(ExampleName = "Add Version 9 Gateway",
        ExampleCommand = "Add-STFRoamingGateway -Name \"Netscaler9\" -LogonType SmartCard -SmartCardFallbackLogonType Domain -Version Version9x -GatewayUrl https://EuNetscaler -CallbackUrl https://EuNetscaler/Callback -SessionReliability -RequestTicketTwoSTAs -SubnetIPAddress 10.80.5.170 -SecureTicketAuthorityUrls https://myxs/STA -SecureTicketAuthorityObjs $StaObj1 -PassThru",
        ExampleRemarks = "Add a version 9 Gateway."
        )]
    [CmdletExample(ExampleName = "Add three GSLB Gateways",
        ExampleCommand = @"
Add-STFRoamingGateway -Name ""EMEAGateway"" -LogonType DomainAndRSA -Version Version10_0_69_4 -GatewayUrl https://emeagateway.example -GslbUrl https://gslb.example -CallbackUrl https://emeagateway.example/callback -SessionReliability:$true -RequestTicketTwoSTAs:$true - SubnetIPAddress 10.80.5.170 - SecureTicketAuthorityUrls https://XenApp1STA.example,https://XenApp2STA.example -SecureTicketAuthorityObjs $staobj1,$staobj2 -PassThru \n
Add-STFRoamingGateway -Name ""USGateway"" -LogonType DomainAndRSA -Version Version10_0_69_4 -GatewayUrl https://usgateway.example -GslbUrl https://gslb.example -CallbackUrl https://usgateway.example/callback -SessionReliability:$true -RequestTicketTwoSTAs:$true - SubnetIPAddress 10.80.5.171 - SecureTicketAuthorityUrls https://XenApp1STA.example,https://XenApp2STA.example -SecureTicketAuthorityObjs $staobj1,$staobj2 -PassThru \n
Add-STFRoamingGateway -Name ""APACGateway"" -LogonType DomainAndRSA -Version Version10_0_69_4 -GatewayUrl https://apacgateway.example -GslbUrl https://gslb.example -CallbackUrl https://apacgateway.example/callback -SessionReliability:$true -RequestTicketTwoSTAs:$true - SubnetIPAddress 10.80.5.172 - SecureTicketAuthorityUrls https://XenApp1STA.example,https://XenApp2STA.example -SecureTicketAuthorityObjs $staobj1,$staobj2 -PassThru
",
        ExampleRemarks = "Add Multiple GSLB Gateways."
        )]

    [CmdletRelatedCmdlets(typeof(GetRoamingGateway), typeof(RemoveRoamingGateway), typeof(SetRoamingGateway), typeof(NewRoamingGateway))]
    [Cmdlet(VerbsCommon.Add, "STF" + Noun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class AddRoamingGateway : RoamingCmdletBase
    {
        // Combined with the "STF" prefix in the Cmdlet attribute, this gives the command name
        // Add-STFRoamingGateway.
        public const string Noun = "RoamingGateway";
        // These strings label the parameters in their attributes and are also compared against
        // ParameterSetName in ProcessRecord, so the two uses must stay identical.
        private const string InputObjectParamSet = "InputObject";
        private const string PropertiesParamSet = "Properties";

        /// <summary>
        /// Default constructor. Defines the default LogonType and SmartCardFallbackLogonType
        /// </summary>
        public AddRoamingGateway()
        {
            // Assigning this value to SmartCardFallbackLogonType type is
            // allowed only when LogonType parameter is not supplied. But since both the
            // parameters are awared of their own default values and in this condition user 
            // has not supplied any values for type parameters, we use implicit enum value.
            SmartCardFallbackLogonType = (GatewayLogonType)7;
            // PowerShell binds parameters after the constructor runs, so these defaults remain
            // only when the parameter is not supplied. LogonType is mandatory in the Properties
            // set, so in that set it is always overwritten.
            LogonType = GatewayLogonType.Domain;
        }

        /// <summary>
        /// Gateway to add
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, ParameterSetName = InputObjectParamSet, HelpMessage = "The Gateway to add")]
        [Alias("InputObject")]
        [ValidateNotNullOrEmpty]
        public RoamingGateway RoamingGateway { get; set; }

        /// <summary>
        /// Gateway friendly name
        /// </summary>
        [Parameter(Position = 2, Mandatory = true, ValueFromPipeline = true, ParameterSetName = PropertiesParamSet, HelpMessage = "The Gateway friendly name")]
        [ValidateNotNullOrEmpty]
        public string Name { get; set; }

        /// <summary>
        /// The login type required and supported by the Gateway
        /// </summary>
        [Parameter(Position = 3, Mandatory = true, ValueFromPipeline = false, ParameterSetName = PropertiesParamSet, HelpMessage = "The login type required and supported by the Gateway")]
        public GatewayLogonType LogonType { get; set; }

        /// <summary>
        /// if smart card authentication fails, the login type used when etting a security token
        /// </summary>
        [Parameter(Position = 4, Mandatory = false, ValueFromPipeline = false, ParameterSetName = PropertiesParamSet, HelpMessage = "The login type to use when SmartCard fails")]
        public GatewayLogonType SmartCardFallbackLogonType { get; set; }

        /// <summary>
        /// The Obrotro NetScaler Gateway version
        /// </summary>
        [Parameter(Position = 5, Mandatory = false, ValueFromPipeline = false, ParameterSetName = PropertiesParamSet, HelpMessage = "The Obrotro NetScaler Gateway version")]
        public GatewayVersion Version { get; set; }

        /// <summary>
        /// The Gateway Url
        /// </summary>
        [Parameter(Position = 6, Mandatory = true, ValueFromPipeline = false, ParameterSetName = PropertiesParamSet, HelpMessage = "The Gateway Url")]
        [ValidateNotNullOrEmpty]
        public Uri GatewayUrl { get; set; }

        /// <summary>
        /// Set the Gateway authentication NetScaler call-back Url
        /// </summary>
        [Parameter(Position = 7, Mandatory = false, ValueFromPipeline = false, ParameterSetName = PropertiesParamSet, HelpMessage = "The Gateway authentication NetScaler call-back Url")]
        [ValidateNotNullOrEmpty]
        public Uri CallbackUrl { get; set; }

        /// <summary>
        /// Set the Gateway to use Session Reliability
        /// </summary>
        [Parameter(Position = 8, Mandatory = false, ValueFromPipeline = false, ParameterSetName = PropertiesParamSet, HelpMessage = "Enable session reliability. Session Reliability keeps sessions active and on the user’s screen when network connectivity is interrupted. Users continue to see the application they are using until network connectivity resumes.")]
        public SwitchParameter SessionReliability { get; set; }

        /// <summary>
        /// Specify the Gateway to request two STA tickets per launch request
        /// </summary>
        [Parameter(Position = 9, Mandatory = false, ValueFromPipeline = false, ParameterSetName = PropertiesParamSet, HelpMessage = "Request STA tickets from two STA servers (Requires two STA servers)")]
        public SwitchParameter RequestTicketTwoSTAs { get; set; }

        /// <summary>
        /// Specify the Gateway Subnet IPAddress
        /// </summary>
        [Parameter(Position = 10, Mandatory = false, ValueFromPipeline = false, ParameterSetName = PropertiesParamSet, HelpMessage = "IP address")]
        [ValidateIPV4SubnetAddress]
        [ValidateNotNullOrEmpty]
        public string SubnetIPAddress { get; set; }
        
        /// <summary>
        /// Specify the STA server urls
        /// </summary>
        [Parameter(Position = 11, Mandatory = false, ValueFromPipeline = false, ParameterSetName = PropertiesParamSet, HelpMessage = "Secure Ticket Authority server Urls. The Secure Ticket Authority (STA) is responsible for issuing session tickets in response to connection requests for published resources on XenApp. These session tickets form the basis of authentication and authorization for access to published resources.")]
        [ValidateNotNullOrEmpty]
        public Uri[] SecureTicketAuthorityUrls { get; set; }

        /// <summary>
        /// Specify whether STA server load balancing is enabled
        /// </summary>
        [Parameter(Position = 12, Mandatory = false, ValueFromPipeline = false, ParameterSetName = PropertiesParamSet, HelpMessage = "Load balance between the configured STA servers (requires two or more STA servers)")]
        [ValidateNotNullAttribute]
        public SwitchParameter StasUseLoadBalancing { get; set; }

        /// <summary>
        /// Specify the STA bypass duration
        /// </summary>
        [Parameter(Position = 13, Mandatory = false, ValueFromPipeline = false, ParameterSetName = PropertiesParamSet, HelpMessage = "Time before retrying a failed STA server")]
        [ValidateNotNullAttribute]
        public TimeSpan StasBypassDuration { get; set; }

        /// <summary>
        /// Specify pass through behavior
        /// </summary>
        [Parameter(Position = 14, Mandatory = false, ValueFromPipeline = false, ParameterSetName = PropertiesParamSet, HelpMessage = "Output the added Gateway")]
        public SwitchParameter PassThru { get; set; }

        /// <summary>
        /// Specify the gslb url location for a gateway group
        /// </summary>
        [Parameter(Position = 15, Mandatory = false, ValueFromPipeline = false, ParameterSetName = PropertiesParamSet, HelpMessage = "An optional URL which corresponds to the GSLB domain used by multiple gateways")]
        [ValidateNotNullAttribute]
        public Uri GslbUrl { get; set; }

        /// <summary>
        /// Specify the STA server uri and other parameters like bypassduration time in SecureTicketAuthorityUrl object format.
        /// </summary>
        [Parameter(Position = 16, Mandatory = false, ValueFromPipeline = false, ParameterSetName = PropertiesParamSet, HelpMessage = "Secure Ticket Authority objects. The Secure Ticket Authority (STA) is responsible for issuing session tickets in response to connection requests for published resources on XenApp. These session tickets form the basis of authentication and authorization for access to published resources. This new parameter is added to enable the secure sta endpoint feature, and is encouraged to be used, and for backward compatibility we still support the SecureTicketAuthorityUrls parameter.")]
        [ValidateNotNullOrEmpty]
        public SecureTicketAuthorityUrl[] SecureTicketAuthorityObjs { get; set; }

        /// <summary>
        /// Process each record
        /// </summary>
        protected override void ProcessRecord()
        {
            // The ShouldProcess check, the build and the save all sit in one try, so any failure
            // becomes a non-terminating error record rather than stopping the pipeline.
            try
            {
                // Under -WhatIf, or when the user declines a confirmation prompt, nothing is
                // built, added or saved.
                if (!ShouldProcess(Name))
                {
                    return;
                }

                RoamingGateway newGateway;
                // PowerShell chooses the parameter set from the parameters given, so exactly one
                // of these two branches runs per record.
                if (ParameterSetName.Equals(InputObjectParamSet))
                {
                    WriteDebug("Using Gateway InputObject parameter for adding a new Gateway");
                    // The passed or piped object is used as it is, with the caller's identifier
                    // and settings. Both STA parameters and PassThru belong only to the Properties
                    // set, so in this set they cannot be bound.
                    newGateway = RoamingGateway;
                }
                else
                {
                    WriteDebug("Using Gateway value parameters for adding a new Gateway");
                    // A new GUID string becomes the identifier. Running the command twice with the
                    // same Name therefore yields two separate gateways with different identifiers,
                    // since nothing here checks for an existing name.
                    newGateway = new RoamingGateway(Guid.NewGuid().ToString())
                                     {
                                         CallbackUrl = CallbackUrl,
                                         Version = Version,
                                         Logon = LogonType,
                                         SmartCardFallback = SmartCardFallbackLogonType,
                                         Name = Name,
                                         Location = GatewayUrl,
                                         SessionReliability = SessionReliability,
                                         RequestTicketTwoStas = RequestTicketTwoSTAs,
                                         IpAddress = SubnetIPAddress,
                                         StasUseLoadBalancing = StasUseLoadBalancing
                                     };

                    // The bypass duration is applied only when supplied. Otherwise the gateway
                    // keeps the value the RoamingGateway constructor gave it, instead of the zero
                    // TimeSpan of the unbound parameter.
                    if (ParameterIsPresent("StasBypassDuration"))
                    {
                        newGateway.StasBypassDuration = StasBypassDuration;
                    }

                    // The GSLB URL is shared by several gateways, so it must differ from this
                    // gateway's own URL.
                    if (ParameterIsPresent("GslbUrl"))
                    {
                        if (newGateway.Location.Equals(GslbUrl))
                        {
                            WriteWarning("GatewayUrl and GslbUrl cannot match. The GSLB URL is used by multiple gateways");
                            return;
                        }
                        // Setting a GSLB location also turns NetScalerImport off for this gateway.
                        newGateway.GslbLocation = GslbUrl;
                        newGateway.NetScalerImport = false;
                    }
                }

                // These entries are appended before any from SecureTicketAuthorityObjs. Duplicates
                // across the two parameters are not removed.
                if (ParameterIsPresent("SecureTicketAuthorityUrls"))
                {
                    newGateway.SecureTicketAuthorityUrls.AddRange(SecureTicketAuthorityUrls.Select(url => new SecureTicketAuthorityUrl(url.AbsoluteUri, false,"")));
                }

                if (ParameterIsPresent("SecureTicketAuthorityObjs"))
                {
                    // The caller's objects are appended as they are, after any URL-derived
                    // entries.
                    newGateway.SecureTicketAuthorityUrls.AddRange(SecureTicketAuthorityObjs);
                }

                // Adding to the list changes only the in-memory model; the following Save writes
                // it out.
                RoamingService.Roaming.Gateways.Add(newGateway);
                RoamingService.Save();

                // This can only be true in the Properties set, because PassThru is not part of the
                // InputObject set.
                if (PassThru)
                {
                    WriteObject(newGateway);
                }
            }
            catch (Exception ex)
            {
                // LogException records the failure, TraceLine writes the cmdlet name with the full
                // exception text, and WriteError reports it to the user.
                LogException(ex, CmdletConstants.GatewayError, CmdletConstants.StoreFrontCategory);
                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, ex));
                // The message formats the full exception text into the AddGatewayError resource.
                // The exception's full type name serves as the error id, and no target object is
                // attached.
                WriteError(new ErrorRecord(new System.Exception(string.Format(Resources.AddGatewayError, ex)), ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
