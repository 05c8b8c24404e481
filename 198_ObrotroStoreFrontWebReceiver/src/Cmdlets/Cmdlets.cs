/*
 * Defines PowerShell cmdlets that change, or in one case read, the server settings held on a
 * WebReceiverService object supplied as a parameter or from the pipeline. Each Set cmdlet follows
 * the same sequence: it asks ShouldProcess, picks one settings section under
 * WebReceiver.ServerSettings, and feeds each new value through GetParameterValueOrDefault or
 * ParameterIsPresent with the current value alongside. It then calls Save once, after every field
 * of that section has been assigned. The authentication-methods Set cmdlet first sends the method
 * list through a WebReceiverManagement object built from FrameworkManagement, then sets the token
 * lifetime. Every failure is caught per record, logged and written as a non-terminating error, so
 * later pipeline input is still processed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;

using Obrotro.DeliveryServices.Framework.Commands.Utilities;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFront.PowerShellHelp.Utilities;
using Obrotro.StoreFront.Stores;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.Common.Utilities;

namespace Obrotro.StoreFront.WebReceiver.Cmdlets
{
    #region SetWebReceiverApplicationShortcuts

    /// <summary>
    /// Cmdlet for setting the application shortcuts
    /// </summary>
    [Cmdlet(VerbsCommon.Set, Cmdlets.Nouns.SdkPrefix + Nouns.WebReceiverApplicationShortcuts,
        SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium)]
    [CmdletDescription("Set the WebReceiver application shortcuts", "Set the WebReceiver trusted Urls for application shortcuts.")]
    [CmdletExample(
        ExampleName = "Configure the Application Shortcuts",
        ExampleCommand = @"
$webReceiver = Get-STFWebReceiverService ""/Obrotro/StoreWeb""
Set-STFWebReceiverApplicationShortcuts -WebReceiverService $webReceiver -TrustedUrls ""https://mycompany.net""",
        ExampleRemarks = "Set the WebReceiver trusted urls for shortcuts that users can launch.")]
    [CmdletRelatedCmdlets(typeof(GetWebReceiverApplicationShortcuts))]
    public class SetWebReceiverApplicationShortcuts : SDKCmdletBase
    {
        const string Noun = Nouns.WebReceiverApplicationShortcuts;

        #region Parameters

        /// <summary>
        /// The WebReceiver service
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The WebReceiver service.")]
        [Alias("InputObject")]
        [ValidateNotNull]
        public WebReceiverService WebReceiverService { get; set; }

        /// <summary>
        /// Whether to prompt the user when Web Receiver cannot determine whether an application shortcut is trusted
        /// </summary>
        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = false, 
            HelpMessage = "Display confirmation dialog when Receiver for Web cannot determine if an app shortcut originated from a trusted internal site")]
        public bool PromptForUntrustedShortcuts { get; set; }

        /// <summary>
        /// The urls of trusted adresses for application shortcuts
        /// </summary>
        [Parameter(Position = 3, Mandatory = false, ValueFromPipeline = false, 
            HelpMessage = "List of internal web sites that will provide app shortcuts to users")]
        [ValidateNotNull]
        public Uri[] TrustedUrls { get; set; }

        /// <summary>
        /// List of gateways via which shortcut controller will be accessed
        /// </summary>
        [Parameter(Position = 4, Mandatory = false, ValueFromPipeline = false,
            HelpMessage = "List of gateways through which shortcuts will be provided to users")]
        [ValidateNotNull]
        public Uri[] GatewayUrls { get; set; }

        #endregion

        #region Cmdlet Overrides

        /// <summary>
        /// Invoked for each input object to process
        /// </summary>
        protected override void ProcessRecord()
        {
            // The ShouldProcess check sits inside the try too, so any exception from reading,
            // changing or saving the settings becomes an error for this record only, and the next
            // piped service is still handled.
            try
            {
                // With -WhatIf, or when the user declines a -Confirm prompt, ShouldProcess returns
                // false and the method leaves before any setting is touched or saved.
                if (!ShouldProcess(CmdletName)) return;

                // The ServerSettings reference is fetched once and reused for all three updates
                // below, which are all made before the single Save at the end.
                ServerSettings serverSettings = WebReceiverService.WebReceiver.ServerSettings;

                // PromptForUntrustedShortcuts
                serverSettings.ApplicationShortcuts.PromptForUntrustedShortcuts =
                    this.GetParameterValueOrDefault(ParameterNames.PromptForUntrustedShortcuts, 
                    this.PromptForUntrustedShortcuts,
                    serverSettings.ApplicationShortcuts.PromptForUntrustedShortcuts);

                // TrustedUrls

                if(this.ParameterIsPresent(ParameterNames.TrustedUrls))
                {
                    // Clearing before AddRange makes the supplied list replace the stored one
                    // rather than extend it. ValidateNotNull still accepts an empty array, so
                    // -TrustedUrls @() empties the stored list, while omitting the parameter skips
                    // this block and leaves the list unchanged.
                    serverSettings.ApplicationShortcuts.TrustedUrls.Clear();
                    serverSettings.ApplicationShortcuts.TrustedUrls.AddRange(this.TrustedUrls
                        .Distinct());
                }

                // GatewayUrls

                if (this.ParameterIsPresent(ParameterNames.GatewayUrls))
                {
                    // GatewayUrls are replaced the same way as TrustedUrls: an omitted parameter
                    // leaves them alone, an empty array clears them, and duplicates are dropped
                    // before storing.
                    serverSettings.ApplicationShortcuts.GatewayUrls.Clear();
                    serverSettings.ApplicationShortcuts.GatewayUrls.AddRange(this.GatewayUrls
                       .Distinct());
                }

                // Save is called only after every field has been assigned. If any earlier step
                // throws, control jumps to the catch and this cmdlet never calls Save for that
                // record.
                WebReceiverService.Save();
            }
            catch (Exception ex)
            {
                // The failure is logged under the WebReceiverService constant and reported with
                // category NotSpecified, and no TraceLine is written here.
                LogException(ex, CmdletConstants.WebReceiverService, CmdletConstants.StoreFrontCategory, false);
                // WriteError keeps the failure non-terminating instead of rethrowing. The
                // exception type's full name becomes the error ID, so different kinds of failure
                // can be told apart in the error record.
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }

        #endregion

    }
    #endregion

    #region SetWebReceiverStrictTransportSecurity

    /// <summary>
    /// Cmdlet for setting HTTP Strict Transport Security options
    /// </summary>
    [Cmdlet(VerbsCommon.Set, Cmdlets.Nouns.SdkPrefix + Nouns.WebReceiverStrictTransportSecurity, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium)]
    [CmdletExample(
        ExampleName = "Enable WebReceiver HTTP Strict Transport Security",
        ExampleCommand = @"$receiver = Get-STFWebReceiverService
Set-STFWebReceiverStrictTransportSecurity -WebReceiverService $receiver -Enabled $true",
        ExampleRemarks = "Enable the HTTP Strict Transport Security feature on the only WebReceiver service.")]
    [CmdletDescription("Set the WebReceiver HTTP Strict Transport Security options", "Set the WebReceiver HTTP Strict Transport Security options.")]
    [CmdletRelatedCmdlets(typeof(GetWebReceiverStrictTransportSecurity))]
    public class SetWebReceiverStrictTransportSecurity : SDKInstallCmdletBase
    {
        const string Noun = Nouns.WebReceiverStrictTransportSecurity;

        #region Parameters

        /// <summary>
        /// The WebReceiver service
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The WebReceiver service.")]
        [Alias("InputObject")]
        [ValidateNotNull]
        public WebReceiverService WebReceiverService { get; set; }

        /// <summary>
        /// Whether to enable the HTTP Strict Transport Security feature
        /// </summary>
        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Whether to enable the HTTP Strict Transport Security feature.")]      
        public bool Enabled { get; set; }

        /// <summary>
        /// The time period for which browsers should apply HSTS to the Web Receiver site.
        /// </summary>
        [Parameter(Position = 3, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The time period for which browsers should apply HSTS to the RfWeb site.")]
        public TimeSpan PolicyDuration { get; set; }

        #endregion

        #region Cmdlet Overrides

        /// <summary>
        /// Invoked for each input object to process
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // Nothing is read or changed when ShouldProcess declines, so -WhatIf leaves the
                // HSTS section exactly as it was.
                if (!ShouldProcess(CmdletName)) return;

                // The StrictTransportSecurity section is held in ss so both fields below are read
                // from and written back to the same object before the service is saved.
                StrictTransportSecurity ss = WebReceiverService.WebReceiver.ServerSettings.StrictTransportSecurity;

                // Enabled is a plain bool, so it reads false when -Enabled is omitted. The current
                // ss.Enabled is passed as the fallback so that a call giving only -PolicyDuration
                // need not overwrite the stored flag with that false default.
                ss.Enabled = this.GetParameterValueOrDefault(ParameterNames.Enabled, Enabled, ss.Enabled);
                // PolicyDuration is TimeSpan.Zero when omitted, and the stored duration is passed
                // as the fallback in the same way, so a call giving only -Enabled has the current
                // duration to keep.
                ss.PolicyDuration = this.GetParameterValueOrDefault(ParameterNames.PolicyDuration, PolicyDuration, ss.PolicyDuration);

                // One Save writes both HSTS fields together after both assignments have run.
                WebReceiverService.Save();
            }
            catch (Exception ex)
            {
                // Failures here are logged as errors, traced, and reported with category
                // InvalidOperation. This differs from the Error/NotSpecified pair used by several
                // other cmdlets in this file.
                LogException(ex, CmdletConstants.WebReceiverService, CmdletConstants.StoreFrontCategory, false);
                // The trace line receives the cmdlet name and the exception object as its two
                // format arguments, in addition to the logged entry.
                TraceLine("{0}::ProcessRecord Exception {1}", CmdletName, ex);
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.InvalidOperation, null));
            }
        }
        #endregion
    }

    #endregion

    #region SetWebReceiverDiscoveryService

    /// <summary>
    /// Cmdlet for setting discovery service options
    /// </summary>
    [Cmdlet(VerbsCommon.Set, Cmdlets.Nouns.SdkPrefix + Nouns.WebReceiverDiscoveryService, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium)]
    [CmdletExample(
        ExampleName = "Set WebReceiver Discovery service options",
        ExampleCommand = @"$receiver = Get-STFWebReceiverService
Set-STFWebReceiverAuthenticationManager -WebReceiverService $receiver -RunDiscoveryAtStart $false",
        ExampleRemarks = "Do not run discovery when the WebReceiver Application Pool starts.")]
    [CmdletDescription("Set the WebReceiver Discovery Service options", "Set the WebReceiver Discovery Service options.")]
    [CmdletRelatedCmdlets(typeof(GetWebReceiverDiscoveryService))]
    public class SetWebReceiverDiscoveryService : SDKInstallCmdletBase
    {
        const string Noun = Nouns.WebReceiverDiscoveryService;

        #region Parameters

        /// <summary>
        /// The WebReceiver service
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The WebReceiver service.")]
        [Alias("InputObject")]
        [ValidateNotNull]
        public WebReceiverService WebReceiverService { get; set; }

        /// <summary>
        /// Whether to run discovery when the web receiver app pool starts
        /// </summary>
        [Parameter(Position = 2, Mandatory = true, ValueFromPipeline = false, HelpMessage = "Run discovery when the WebReceiver Application Pool starts.")]
        public bool RunDiscoveryAtStart { get; set; }

        #endregion

        #region Cmdlet Overrides

        /// <summary>
        /// Invoked for each input object to process
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // Leaving before any assignment means -WhatIf does not alter RunDiscoveryAtStart
                // even in memory.
                if (!ShouldProcess(CmdletName)) return;

                // RunDiscoveryAtStart is mandatory, so PowerShell always binds a value, prompting
                // for it if needed, and the existing setting is passed as the fallback in the same
                // shape as the other setters. Passing false, as the help example does, turns off
                // discovery when the application pool starts.
                WebReceiverService.WebReceiver.ServerSettings.DiscoveryService.RunDiscoveryAtStart = this.GetParameterValueOrDefault(ParameterNames.RunDiscoveryAtStart, RunDiscoveryAtStart,
                    WebReceiverService.WebReceiver.ServerSettings.DiscoveryService.RunDiscoveryAtStart);

                // Save is the only write to persistent configuration here and runs after the
                // discovery flag is assigned.
                WebReceiverService.Save();
            }
            catch (Exception ex)
            {
                LogException(ex, CmdletConstants.WebReceiverService, CmdletConstants.StoreFrontCategory, false);
                // As in the HSTS cmdlet, the exception is both logged and traced before the error
                // record is written.
                TraceLine("{0}::ProcessRecord Exception {1}", CmdletName, ex);
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.InvalidOperation, null));
            }
        }

        #endregion
    }

    #endregion

    #region SetWebReceiverResourcesService

    /// <summary>
    /// Cmdlet for setting resources service options
    /// </summary>
    [Cmdlet(VerbsCommon.Set, Cmdlets.Nouns.SdkPrefix + Nouns.WebReceiverResourcesService,
        SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium)]
    [CmdletDescription("Set the WebReceiver Resources Service settings", "Set the WebReceiver Resources Service settings.")]
    [CmdletExample(
        ExampleName = "Configure the Desktop viewer",
        ExampleCommand = @"
$webReceiver = Get-STFWebReceiverService ""/Obrotro/StoreWeb""
Set-STFWebReceiverResourcesService -WebReceiverService $webReceiver -ShowDesktopViewer $true",
        ExampleRemarks = "Set the Desktop Viewer to be shown for the WebReceiver located at /Obrotro/StoreWeb.")]
    [CmdletRelatedCmdlets(typeof(GetWebReceiverResourcesService))]
    public class SetWebReceiverResourcesService : SDKCmdletBase
    {
        const string Noun = Nouns.WebReceiverResourcesService;

        #region Parameters

        /// <summary>
        /// The WebReceiver service
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The WebReceiver service.")]
        [Alias("InputObject")]
        [ValidateNotNull]
        public WebReceiverService WebReceiverService { get; set; }

        /// <summary>
        /// Whether to cache icons in the local file system
        /// </summary>
        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Whether to cache icon data in the local file system.")]
        public bool PersistentIconCacheEnabled { get; set; }

        /// <summary>
        /// How long to cache ICA file data in the memory of the Web Proxy.
        /// </summary>
        [Parameter(Position = 3, Mandatory = false, ValueFromPipeline = false, HelpMessage = "How long the ICA file data is cached in the memory of the Web Proxy.")]
        public int IcaFileCacheExpiry { get; set; }

        /// <summary>
        /// The desired icon size sent in requests by the Web Proxy to the Store Service.
        /// </summary>
        [Parameter(Position = 4, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The desired icon size sent to the Store Service in icon requests.")]
        public int IconSize { get; set; }

        /// <summary>
        /// Display the Desktop Viewer toolbar when connecting to Desktops
        /// </summary>
        [Parameter(Position = 5, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Shows the Obrotro Desktop Viewer window and toolbar when users access their desktops from legacy clients. This setting may fix problems where the Desktop Viewer is not displayed. Default: Off.")]
        public bool ShowDesktopViewer { get; set; }

        #endregion

        #region Cmdlet Overrides

        /// <summary>
        /// Invoked for each input object to process
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // The early return keeps -WhatIf from changing any of the four resource settings.
                if (!ShouldProcess(CmdletName)) return;

                // All four ResourcesService fields are updated through this one ServerSettings
                // reference and saved together at the end.
                ServerSettings serverSettings = this.WebReceiverService.WebReceiver.ServerSettings;
                // Each field below passes the parameter value together with the current setting as
                // the fallback. Without the fallback, omitted bool and int parameters would read
                // as false and 0 and could overwrite settings the caller never mentioned.
                serverSettings.ResourcesService.PersistentIconCacheEnabled = 
                    this.GetParameterValueOrDefault(
                    ParameterNames.PersistentIconCacheEnabled,
                    this.PersistentIconCacheEnabled,
                    serverSettings.ResourcesService.PersistentIconCacheEnabled);

                // IcaFileCacheExpiry is a plain int, and this cmdlet applies no range check, so
                // zero or a negative number given by the caller is passed straight into the
                // settings object.
                serverSettings.ResourcesService.IcaFileCacheExpiry =
                    this.GetParameterValueOrDefault(
                    ParameterNames.IcaFileCacheExpiry,
                    this.IcaFileCacheExpiry,
                    serverSettings.ResourcesService.IcaFileCacheExpiry);

                // IconSize is also an unvalidated int here, and the value given is the size later
                // sent in icon requests to the Store Service, as the parameter help describes.
                serverSettings.ResourcesService.IconSize = 
                    this.GetParameterValueOrDefault(
                    ParameterNames.IconSize,
                    this.IconSize,
                    serverSettings.ResourcesService.IconSize);

                // ShowDesktopViewer follows the same fallback pattern, so enabling it, as in the
                // help example, leaves the other three resource settings as they were when their
                // parameters are omitted.
                serverSettings.ResourcesService.ShowDesktopViewer =
                   this.GetParameterValueOrDefault(
                   ParameterNames.ShowDesktopViewer,
                   this.ShowDesktopViewer,
                   serverSettings.ResourcesService.ShowDesktopViewer);

                // The four resource settings reach storage only through this Save, after all four
                // assignments have succeeded.
                WebReceiverService.Save();
            }
            catch (Exception ex)
            {
                // The failure is logged under the WebReceiverService constant and reported as
                // NotSpecified, with no trace line.
                LogException(ex, CmdletConstants.WebReceiverService, CmdletConstants.StoreFrontCategory, false);
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }

        #endregion
    }
    #endregion

    #region SetWebReceiverCommunication

    /// <summary>
    /// Cmdlet for setting communication options
    /// </summary>
    [Cmdlet(VerbsCommon.Set, Cmdlets.Nouns.SdkPrefix + Nouns.WebReceiverCommunication,
        SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium)]
    [CmdletDescription("Set the WebReceiver communication settings", "Set the communication settings used for the WebReceiver proxy.")]
    [CmdletExample(
        ExampleName = "Configure the communication timeout",
        ExampleCommand = @"
$webReceiver = Get-STFWebReceiverService ""/Obrotro/StoreWeb""
Set-STFWebReceiverCommunication -WebReceiverService $webReceiver -Timeout 240",
        ExampleRemarks = "Set the current WebReceiver communication timeout to four minutes for /Obrotro/StoreWeb.")]
    [CmdletRelatedCmdlets(typeof(GetWebReceiverAuthenticationMethods),typeof(GetWebReceiverAuthenticationMethodsAvailable))]
    public class SetWebReceiverCommunication : SDKCmdletBase
    {
        const string Noun = Nouns.WebReceiverCommunication;

        #region Parameters
        /// <summary>
        /// The WebReceiver service
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The WebReceiver service.")]
        [Alias("InputObject")]
        [ValidateNotNull]
        public WebReceiverService WebReceiverService { get; set; }

        /// <summary>
        /// How many attempts to make at the Receiver for Web site with StoreFront
        /// </summary>
        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = false, 
            HelpMessage = "How many attempts WebReceiver should make to contact StoreFront before it gives up.")]
        public int Attempts { get; set; }

        /// <summary>
        /// Timeout for communicating with StoreFront
        /// </summary>
        [Parameter(Position = 3, Mandatory = false, ValueFromPipeline = false, 
            HelpMessage = "Timeout value for communicating with StoreFront.")]
        public TimeSpan Timeout { get; set; }

        /// <summary>
        /// Whether to use the loopback address, rather than the actual StoreFront server URL.
        /// </summary>
        [Parameter(Position = 4, Mandatory = false, ValueFromPipeline = false, 
            HelpMessage = "Whether to use the loopback address for communications with the store service, rather than the actual StoreFront server URL. This can optimize performance in most deployments where the store service and web proxy are located on the same box. if “OnUsingHttp” is used, then HTTP (rather than HTTPS) is always used.")]
        public LoopbackOption Loopback { get; set; }

        /// <summary>
        /// The port to use for loopback communication
        /// </summary>
        [Parameter(Position = 5, Mandatory = false, ValueFromPipeline = false, 
            HelpMessage = "When loopback is set to “OnUsingHttp”, the port number to use for loopback communications.")]
        public int LoopbackPortUsingHttp { get; set; }

        /// <summary>
        /// Is the communications proxy enabled.
        /// </summary>
        [Parameter(Position = 6, Mandatory = false, ValueFromPipeline = false,
            HelpMessage = "Is the communications proxy enabled.")]
        public bool ProxyEnabled { get; set; }

        /// <summary>
        /// What port is used on the proxy.
        /// </summary>
        [Parameter(Position = 7, Mandatory = false, ValueFromPipeline = false,
            HelpMessage = "The port to use for the communications proxy.")]
        public int ProxyPort { get; set; }

        /// <summary>
        /// The name of the process acting as proxy.
        /// </summary>
        [Parameter(Position = 8, Mandatory = false, ValueFromPipeline = false,
            HelpMessage = "The name of the process acting as proxy.")]
        public string ProxyProcessName { get; set; }

        #endregion

        #region Cmdlet Overrides
        /// <summary>
        /// Invoked for each input object to process
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // When ShouldProcess declines, none of the communication or proxy settings are
                // assigned.
                if (!ShouldProcess(CmdletName)) return;

                // All seven updates go to this Communication object and its Proxy sub-object, and
                // only after the last one is the service saved.
                Communication communicationSettings = this.WebReceiverService.WebReceiver.ServerSettings.Communication;

                // Attempts is an unvalidated int, so any value the caller gives, including 0, is
                // stored as the number of attempts to contact StoreFront.
                communicationSettings.Attempts =
                    this.GetParameterValueOrDefault(
                    ParameterNames.Attempts,
                    this.Attempts,
                    communicationSettings.Attempts);

                // Timeout is a TimeSpan that reads TimeSpan.Zero when omitted, so the current
                // timeout is passed as the fallback.
                communicationSettings.Timeout =
                    this.GetParameterValueOrDefault(
                    ParameterNames.Timeout,
                    this.Timeout,
                    communicationSettings.Timeout);

                // Loopback is an enum parameter, so PowerShell rejects names outside
                // LoopbackOption before this method runs. Per the help text, the OnUsingHttp
                // choice makes the proxy use HTTP for loopback calls.
                communicationSettings.Loopback =
                    this.GetParameterValueOrDefault(
                        ParameterNames.Loopback,
                        this.Loopback,
                        communicationSettings.Loopback);

                // The HTTP loopback port is stored on its own. This cmdlet checks neither that
                // Loopback is OnUsingHttp nor that the number is a valid port, so a port can be
                // saved while it has no effect.
                communicationSettings.LoopbackPortUsingHttp =
                    this.GetParameterValueOrDefault(
                    ParameterNames.LoopbackPortUsingHttp,
                    this.LoopbackPortUsingHttp,
                    communicationSettings.LoopbackPortUsingHttp);

                // The Proxy sub-object's three fields are set independently, so enabling the proxy
                // does not by itself change its port or process name.
                communicationSettings.Proxy.Enabled =
                    this.GetParameterValueOrDefault(
                    ParameterNames.ProxyEnabled,
                    this.ProxyEnabled,
                    communicationSettings.Proxy.Enabled);

                // ProxyPort, like the loopback port, is a plain int with no range check in this
                // cmdlet.
                communicationSettings.Proxy.Port =
                    this.GetParameterValueOrDefault(
                    ParameterNames.ProxyPort,
                    this.ProxyPort,
                    communicationSettings.Proxy.Port);

                // ProxyProcessName is null when omitted, so the current name is passed as the
                // fallback. No validation attribute is present, so an explicit empty string is
                // accepted and passed on.
                communicationSettings.Proxy.ProcessName =
                    this.GetParameterValueOrDefault(
                    ParameterNames.ProxyProcessName,
                    this.ProxyProcessName,
                    communicationSettings.Proxy.ProcessName);

                // Save persists all seven communication and proxy fields in one call, after every
                // assignment above has run.
                WebReceiverService.Save();
            }
            catch (Exception ex)
            {
                // This cmdlet both traces the exception and reports it with category NotSpecified.
                LogException(ex, CmdletConstants.WebReceiverService, CmdletConstants.StoreFrontCategory, false);
                TraceLine("{0}::ProcessRecord Exception {1}", CmdletName, ex);
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
        #endregion
    }
    #endregion

    #region SetWebReceiverAuthenticationMethods


    /// <summary>
    /// Cmdlet for setting authentication methods
    /// </summary>
    [Cmdlet(VerbsCommon.Set, Cmdlets.Nouns.SdkPrefix + Nouns.WebReceiverAuthenticationMethods,
        SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium)]
    [CmdletDescription("Set the WebReceiver authentication methods", @"Sets the list of allowed authentication methods for a given Web Receiver site. The accepted authentication method names are:
""ExplicitForms"" - explicit authentication with user credentials
""IntegratedWindows"" - domain pass - through authentication
""Certificate"" - smart card authentication
""GallaVik"" - NetScaler Gateway single sign - on

This cmdlet is typically used to restrict the authentication methods enabled for a Web Receiver
site to a subset of those enabled for its associated Authentication service.

Note, a Web Receiver authentication method is only effective when enabled for both the Web Receiver
site and its associated Authentication service.")]
    [CmdletExample(
        ExampleName = "Set authentication methods",
        ExampleCommand = @"
$webReceiver = Get-STFWebReceiverService ""/Obrotro/StoreWeb""
Set-STFWebReceiverAuthenticationMethods -WebReceiverService $webReceiver -AuthenticationMethods Get-STFWebReceiverAuthenticationMethodsAvailable",
        ExampleRemarks = "Set the current WebReceiver authentication methods for /Obrotro/StoreWeb to be all those available.")]
    [CmdletRelatedCmdlets(typeof(GetWebReceiverAuthenticationMethods), typeof(GetWebReceiverAuthenticationMethodsAvailable))]

    public class SetWebReceiverAuthenticationMethods : SDKCmdletBase
    {
        const string Noun = Nouns.WebReceiverAuthenticationMethods;

        #region Parameters
        /// <summary>
        /// The WebReceiver service
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The WebReceiver service.")]
        [Alias("InputObject")]
        [ValidateNotNull]
        public WebReceiverService WebReceiverService { get; set; }

        /// <summary>
        /// Authentication methods to support
        /// </summary>
        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Authentication methods to support")]
        [ValidateNotNullOrEmpty]
        public string[] AuthenticationMethods { get; set; }

        /// <summary>
        /// Token lifetime
        /// </summary>
        [Parameter(Position = 3, Mandatory = false, ValueFromPipeline = false, 
            HelpMessage = "The lifetime of the authentication token before it expiries.")]
        public TimeSpan TokenLifeTime { get; set; }

        #endregion

        #region Cmdlet Overrides
        /// <summary>
        /// Invoked for each input object to process
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // Returning here skips both the authentication-method update and the token
                // lifetime change.
                if (!ShouldProcess(CmdletName)) return;

                // A new WebReceiverManagement is built from the cmdlet's FrameworkManagement for
                // each record and is used only to apply the method list.
                WebReceiverManagement webReceiverManagementSdk = new WebReceiverManagement(FrameworkManagement);

                // AuthenticationMethods is optional, so it is null when omitted and the stored
                // method list is left alone. When it is given, ValidateNotNullOrEmpty guarantees
                // at least one entry and no null or empty strings, so an empty list cannot be sent
                // through this path.
                if (this.AuthenticationMethods != null)
                {
                    // ToList copies the array into a List<string> for the management call. Names
                    // such as ExplicitForms or IntegratedWindows are passed exactly as typed, and
                    // this cmdlet does no check against the accepted names listed in the
                    // description.
                    webReceiverManagementSdk.SetWebAuthenticationMethods(
                        WebReceiverService,
                        this.AuthenticationMethods.ToList());
                }

                // The Authentication section is read only after SetWebAuthenticationMethods
                // returns, so the token lifetime is set on that section as it stands once the
                // method list has been changed.
                AuthenticationMethods authenticationInfo = this.WebReceiverService.WebReceiver.ServerSettings.Authentication;

                // Set the token lifetime
                authenticationInfo.TokenLifeTime = base.GetParameterValueOrDefault(
                   ParameterNames.TokenLifeTime,
                   TokenLifeTime,
                   authenticationInfo.TokenLifeTime);

                // One Save writes both the method-list change and the token lifetime. If
                // SetWebAuthenticationMethods throws, the lifetime is not set and this Save is not
                // reached.
                WebReceiverService.Save();
            }
            catch (Exception ex)
            {
                // Authentication failures are logged under the Authentication constant rather than
                // WebReceiverService, the same constant the Get cmdlet below uses.
                LogException(ex, CmdletConstants.Authentication, CmdletConstants.StoreFrontCategory, false);
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
        #endregion
    }
    #endregion

    #region GetWebReceiverAuthenticationMethods

    /// <summary>
    /// Cmdlet for getting authentication methods
    /// </summary>
    [Cmdlet(VerbsCommon.Get, Cmdlets.Nouns.SdkPrefix + Nouns.WebReceiverAuthenticationMethods,
        SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.None)]
    [CmdletDescription("Get the WebReceiver authentication methods", "Get a list of the current methods that can be used for authentication.")]
    [CmdletExample(
        ExampleName = "Get authentication methods",
        ExampleCommand = @"
$webReceiver = Get-STFWebReceiverService ""/Obrotro/StoreWeb""
Get-STFWebReceiverAuthenticationMethods $webReceiver",
    ExampleRemarks = "Get the current WebReceiver authentication methods for /Obrotro/StoreWeb.",
    ExampleOutput = @"LocationUrl   : Authentication/GetAuthMethods
TokenLifeTime : 08:00:00
Methods       : {ExplicitForms, GallaVik}")]
    [CmdletRelatedCmdlets(typeof(SetWebReceiverAuthenticationMethods), typeof(GetWebReceiverAuthenticationMethodsAvailable))]
    [OutputType(typeof(AuthenticationMethods))]
    public class GetWebReceiverAuthenticationMethods : SDKCmdletBase
    {
        const string Noun = Nouns.WebReceiverAuthenticationMethods;

        #region Parameters

        /// <summary>
        /// The WebReceiver service
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The WebReceiver service.")]
        [Alias("InputObject")]
        [ValidateNotNull]
        public WebReceiverService WebReceiverService { get; set; }

        #endregion

        #region Cmdlet Overrides
        /// <summary>
        /// Invoked for each input object to process
        /// </summary>
        protected override void ProcessRecord()
        {
            // The cmdlet only reads settings, so there is no ShouldProcess check, but the try
            // still turns any failure into a non-terminating error for this record.
            try
            {
                // WriteObject emits the Authentication settings object itself, with the
                // LocationUrl, TokenLifeTime and Methods seen in the help example output, once for
                // each piped WebReceiverService.
                WriteObject(this.WebReceiverService.WebReceiver.ServerSettings.Authentication);
            }
            catch (Exception ex)
            {
                // Read failures are logged under the Authentication constant and reported as
                // NotSpecified, with no trace line, matching the Set cmdlet for the same noun.
                LogException(ex, CmdletConstants.Authentication, CmdletConstants.StoreFrontCategory, false);
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
        #endregion
    }
    #endregion
}
