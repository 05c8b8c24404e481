/*
 * Builds one gateway object in memory from the cmdlet's parameters and writes it to the pipeline,
 * leaving the global gateway list untouched; the examples pass the result to
 * Add-STFRoamingGateway. ProcessRecord first honours -WhatIf and -Confirm, then requires STA URLs
 * for gateways without authentication, then fills in a new RoamingGateway, copying some optional
 * values only when their parameters were supplied. Each call creates a fresh identifier, so two
 * runs with the same Name produce two distinct gateways.
 */
using System;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.ConfigurationManager.Attributes;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Roaming.Cmdlets
{
    [Cmdlet(VerbsCommon.New, "STF" + NewRoamingGateway.Noun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    [OutputType(typeof(RoamingGateway))]
    [CmdletDescription("Create a new in memory Gateway that can be added and used for remote access and authentication." ,"Create a new Gateway that can be added to the global gateway list. Gateways for remote access and authentication are added to Stores from the globally managed list.")]
    [CmdletExample(ExampleName = "Add Version 10x Gateway", ExampleCommand = @"$gw New-STFRoamingGateway -Name ""Netscaler10x"" -LogonType Domain -Version Version10_0_69_4 -GatewayUrl https://gateway.example -CallbackUrl https://gateway.example/callback -SessionReliability:$true -RequestTicketTwoSTAs:$true -SubnetIPAddress 10.80.5.170 -SecureTicketAuthorityUrls https://XenApp1STA,https://XenApp2STA -SecureTicketAuthorityObjs $StaObj1,$StaObj2 -PassThru
Add-STFRoamingGateway $gw", ExampleRemarks = "Add a version 10 or greater Gateway.")]
    [CmdletExample(ExampleName = "Add Version 9 Gateway", ExampleCommand = @"Add-STFRoamingGateway -Name ""Netscaler9"" -LogonType SmartCard -SmartCardFallbackLogonType Domain -Version Version9x -GatewayUrl https://EuNetscaler -CallbackUrl https://EuNetscaler/Callback -SessionReliability -RequestTicketTwoSTAs -SubnetIPAddress 10.80.5.170 -SecureTicketAuthorityUrls https://myxs/STA -SecureTicketAuthorityObjs $StaObj1 -PassThru", ExampleRemarks = "Add a version 9 Gateway.")]
    [CmdletRelatedCmdlets(typeof(GetRoamingGateway), typeof(RemoveRoamingGateway), typeof(SetRoamingGateway), typeof(AddRoamingGateway))]
    public class NewRoamingGateway : SDKCmdletBase
    {
        public const string Noun = "RoamingGateway";

        // Sets the defaults: no smart-card fallback and Domain logon. The fallback default is what
        // a caller gets when -SmartCardFallbackLogonType is left out.
        public NewRoamingGateway()
        {
            SmartCardFallbackLogonType = GatewayLogonType.None;
            LogonType = GatewayLogonType.Domain;
        }

        // Only Name comes from the pipeline, so each piped string yields a gateway that shares all
        // the other parameter values.
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "Gateway friendly name")]
        [ValidateNotNullOrEmpty]
        public string Name { get; set; }

        // Mandatory, so the Domain default set in the constructor is replaced by the bound value.
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = false, HelpMessage = "The login type required and supported by the Gateway")]
        public GatewayLogonType LogonType { get; set; }

        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The login type to use when SmartCard fails")]
        public GatewayLogonType SmartCardFallbackLogonType { get; set; }

        // Not mandatory; when it is omitted, the gateway gets the default value of GatewayVersion.
        [Parameter(Position = 3, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The Obrotro NetScaler Gateway version")]
        public GatewayVersion Version { get; set; }

        [Parameter(Position = 4, Mandatory = true, ValueFromPipeline = false, HelpMessage = "The Gateway Url")]
        [ValidateNotNullOrEmpty]
        public Uri GatewayUrl { get; set; }

        // Copied as-is, so the gateway's CallbackUrl is null when this is omitted.
        [Parameter(Position = 5, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The Gateway authentication call-back Url")]
        [ValidateNotNullOrEmpty]
        public Uri CallbackUrl { get; set; }

        // Absent switches convert to false when they are copied into the gateway's bool
        // properties.
        [Parameter(Position = 6, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Enable session reliability. Session Reliability keeps sessions active and on the user’s screen when network connectivity is interrupted. Users continue to see the application they are using until network connectivity resumes")]
        public SwitchParameter SessionReliability { get; set; }

        [Parameter(Position = 7, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Request STA tickets from two STA servers (Requires two STA servers)")]
        public SwitchParameter RequestTicketTwoSTAs { get; set; }

        // Checked by ValidateIPV4SubnetAddress before ProcessRecord runs; the string is then
        // copied unchanged into IpAddress.
        [Parameter(Position = 8, Mandatory = false, ValueFromPipeline = false, HelpMessage = "IP address")]
        [ValidateIPV4SubnetAddress]
        [ValidateNotNullOrEmpty]
        public string SubnetIPAddress { get; set; }

        // Plain URLs are stored with STA validation disabled and an empty secret; use
        // SecureTicketAuthorityObjs to supply validation settings.
        [Parameter(Position = 9, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Secure Ticket Authority server Urls. The Secure Ticket Authority (STA) is responsible for issuing session tickets in response to connection requests for published resources on XenApp. These session tickets form the basis of authentication and authorization for access to published resources")]
        [ValidateNotNullOrEmpty]
        public Uri[] SecureTicketAuthorityUrls { get; set; }

        [Parameter(Position = 10, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Load balance between the configured STA servers (requires two or more STA servers)")]
        public SwitchParameter StasUseLoadBalancing { get; set; }

        [Parameter(Position = 11, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Time before retrying a failed STA server")]
        [ValidateNotNull]
        public TimeSpan StasBypassDuration { get; set; }

        // Copied unconditionally, so the gateway's GslbLocation is null when this is omitted.
        [Parameter(Position = 12, Mandatory = false, ValueFromPipeline = false, HelpMessage = "An optional URL which corresponds to the GSLB domain used by multiple gateways")]
        [ValidateNotNull]
        public Uri GslbUrl { get; set; }

        [Parameter(Position = 13, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Secure Ticket Authority objects. The Secure Ticket Authority (STA) is responsible for issuing session tickets in response to connection requests for published resources on XenApp. These session tickets form the basis of authentication and authorization for access to published resources. This new parameter is added to enable the secure sta endpoint feature, and is encouraged to be used, and for backward compatibility we still support the SecureTicketAuthorityUrls parameter.")]
        [ValidateNotNullOrEmpty]
        public SecureTicketAuthorityUrl[] SecureTicketAuthorityObjs { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                // Guard on the PowerShell's -confirm/-whatif switches.
                if (!ShouldProcess(Name))
                {
                    // With -WhatIf, or a declined -Confirm prompt, nothing is written and no
                    // gateway is created.
                    return;
                }

                // Gateways with LogonType None or UsedForHDXOnly do not authenticate users, so
                // they must be given STA URLs. Only SecureTicketAuthorityUrls satisfies this
                // check; SecureTicketAuthorityObjs alone does not. The thrown exception is
                // reported as an error below.
                if (LogonType == GatewayLogonType.None || LogonType == GatewayLogonType.UsedForHDXOnly)
                {
                    if (!ParameterIsPresent("SecureTicketAuthorityUrls"))
                    {
                        throw new Exception("SecureTicketAuthorityUrls are required for non-authenticating optimal HDX gateways");
                    }
                }
                // Cmdlets that create objects should not change the state of the framework.
                var roamingGateway = new RoamingGateway(Guid.NewGuid().ToString()) { CallbackUrl = CallbackUrl, Version = Version, Logon = LogonType, SmartCardFallback = SmartCardFallbackLogonType, Name = Name, Location = GatewayUrl, SessionReliability = SessionReliability, RequestTicketTwoStas = RequestTicketTwoSTAs, IpAddress = SubnetIPAddress, StasUseLoadBalancing = StasUseLoadBalancing, GslbLocation = GslbUrl };
                // Assigned only when supplied, so RoamingGateway keeps its own bypass duration
                // instead of receiving TimeSpan.Zero, the unset value of this property.
                if (ParameterIsPresent("StasBypassDuration"))
                {
                    roamingGateway.StasBypassDuration = StasBypassDuration;
                }
                if (ParameterIsPresent("SecureTicketAuthorityUrls"))
                {
                    CollectionUtils.AddRange(roamingGateway.SecureTicketAuthorityUrls, SecureTicketAuthorityUrls.Select(sta =>
                        new SecureTicketAuthorityUrl(sta.AbsoluteUri, false, "")));
                }
                if (ParameterIsPresent("SecureTicketAuthorityObjs"))
                {
                    // Appended after any plain URLs, keeping the validation flag and secret that
                    // each object carries.
                    CollectionUtils.AddRange(roamingGateway.SecureTicketAuthorityUrls, SecureTicketAuthorityObjs);
                }
                // The gateway is only written out; nothing here saves it or adds it to the roaming
                // configuration.
                WriteObject(roamingGateway);
            }
            catch (Exception e)
            {
                LogException(e, 1, 2859, false);
                TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, e));
                // Errors are non-terminating, so with piped names one failure does not stop later
                // gateways from being built.
                WriteError(new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
