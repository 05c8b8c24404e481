/*
 * Updates the plug-in assistant settings of a web receiver service in memory, one property at a
 * time, and then saves the service. Each setting is written with a value chosen by the base-class
 * helper, which is given the parameter name, the bound property and the current stored value. When
 * the Html5Enabled parameter is present, an extra management step runs between the updates and the
 * save; its comment says it configures the IIS virtual directory. The ShouldProcess check comes
 * before any change, so -WhatIf leaves the settings untouched. Failures at any step, including the
 * save, are reported as a non-terminating error.
 */
using System;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.ConfigurationManager;

namespace Obrotro.StoreFront.WebReceiver.Cmdlets
{
    /////////////////////////////////////////////////////////////////////////
    // Commands
    /////////////////////////////////////////////////////////////////////////
    #region Commands

    /// <summary>The verb-noun cmdlet for the Set command.</summary>
    [CmdletDescription("Set the WebReceiver Plug-in Assistant options", "Set the WebReceiver Plug-in Assistant client options.")]
    [CmdletExample(ExampleName = "Set WebReceiver Plug-in Assistant options", ExampleCommand = @"$receiver = Get-STFWebReceiverService
Set-STFWebReceiverPluginAssistant -WebReceiverService $receiver -UpgradeAtLogin $true", ExampleRemarks = "Set the WebReceiver Plug-in Assistant client options to upgrade Receiver at login.")]
    [System.Management.Automation.Cmdlet("Set", "STF" + Noun, SupportsShouldProcess = true, ConfirmImpact = System.Management.Automation.ConfirmImpact.Medium)]
    [CmdletRelatedCmdlets(typeof(GetWebReceiverPluginAssistant))]
    public class SetWebReceiverPluginAssistant : SDKInstallCmdletBase
    {
        /// <summary>
        /// Because this is const it can be used in the Cmdlet attribute, giving
        /// Set-STFWebReceiverPluginAssistant.
        /// </summary>
        private const string Noun = "WebReceiverPluginAssistant";

        /// <summary>
        /// The WebReceiver service.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The WebReceiver service.")]
        [System.Management.Automation.Alias("InputObject")]
        [System.Management.Automation.ValidateNotNull]
        public Obrotro.StoreFront.Model.ReceiverForWeb.WebReceiverService WebReceiverService { get; set; }

        /// <summary>
        /// Enable Receiver client detection.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 2, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Enable Receiver client detection.")]
        public bool Enabled { get; set; }

        /// <summary>
        /// Prompt to upgrade older clients.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 3, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Prompt to upgrade older clients.")]
        public bool UpgradeAtLogin { get; set; }

        /// <summary>
        /// Show Receiver client detection after the user logs in.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 4, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Show Receiver client detection after the user logs in.")]
        public bool ShowAfterLogin { get; set; }

        /// <summary>
        /// Path to the Windows Receiver.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 5, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Path to the Windows Receiver.")]
        [System.Management.Automation.ValidateNotNull]
        public string Win32Path { get; set; }

        /// <summary>
        /// Path to the MacOS Receiver.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 6, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Path to the MacOS Receiver.")]
        [System.Management.Automation.ValidateNotNull]
        public string MacOSPath { get; set; }

        /// <summary>
        /// Minimum version of the MacOS supported.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 7, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Minimum version of the MacOS supported.")]
        [System.Management.Automation.ValidateNotNull]
        public string MacOSMinimumSupportedVersion { get; set; }

        /// <summary>
        /// Method of deploying and using the Html5 Receiver.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 8, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Method of deploying and using the Html5 Receiver.")]
        public Html5ClientMode Html5Enabled { get; set; }

        /// <summary>
        /// The supported Html5 platforms.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 9, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The supported Html5 platforms.")]
        [System.Management.Automation.ValidateNotNull]
        public string Html5Platforms { get; set; }

        /// <summary>
        /// Html5 Receiver preferences.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 10, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Html5 Receiver preferences.")]
        [System.Management.Automation.ValidateNotNull]
        public string Html5Preferences { get; set; }

        /// <summary>
        /// Launch Html5 Receiver in the same browser tab.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 11, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Launch Html5 Receiver in the same browser tab.")]
        public bool Html5SingleTabLaunch { get; set; }

        /// <summary>
        /// The Html5 Chrome Application Origins settings.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 12, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The Html5 Chrome Application Origins settings.")]
        [System.Management.Automation.ValidateNotNull]
        public string Html5ChromeAppOrigins { get; set; }

        /// <summary>
        /// The Html5 Chrome Application preferences.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 13, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The Html5 Chrome Application preferences.")]
        [System.Management.Automation.ValidateNotNull]
        public string Html5ChromeAppPreferences { get; set; }

        /// <summary>
        /// Enable the Receiver Protocol Handler.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 14, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Enable the Receiver Protocol Handler.")]
        public bool ProtocolHandlerEnabled { get; set; }

        /// <summary>
        /// The supported Protocol Handler platforms.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 15, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The supported Protocol Handler platforms.")]
        [System.Management.Automation.ValidateNotNull]
        public string ProtocolHandlerPlatforms { get; set; }

        /// <summary>
        /// Skip the Protocol Handle double hop check.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 16, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Skip the Protocol Handle double hop check.")]
        public bool ProtocolHandlerSkipDoubleHopCheckWhenDisabled { get; set; }

        /// <summary>
        /// The actions take place in ProcessRecord method. Main execution phase.
        /// </summary>
        protected override void ProcessRecord()
        {
            // One try block covers the confirmation, the assignments, the IIS step and the save.
            // An exception partway through leaves the earlier in-memory assignments in place but
            // skips Save.
            try
            {
                // Execute ShouldProcess once to check if -WhatIf, -Confirm parameters are passed.
                if (!ShouldProcess(base.CmdletName)) { return; }

                // Get the parameters to be configured from the user or load defaults.
                var pluginAssistant = WebReceiverService.WebReceiver.ClientSettings.PluginAssistant;
                // The name string is passed as well as the value because an unset bool property
                // reads as false, so the value alone cannot show whether the user supplied it.
                // With only -UpgradeAtLogin $true given, Enabled is still false here, and the
                // current stored value is what the helper receives as the alternative.
                pluginAssistant.Enabled = GetParameterValueOrDefault("Enabled", Enabled, pluginAssistant.Enabled);
                // Same pattern as the line above; the Set help example changes only this setting.
                pluginAssistant.UpgradeAtLogin = GetParameterValueOrDefault("UpgradeAtLogin", UpgradeAtLogin, pluginAssistant.UpgradeAtLogin);
                pluginAssistant.ShowAfterLogin = GetParameterValueOrDefault("ShowAfterLogin", ShowAfterLogin, pluginAssistant.ShowAfterLogin);
                // ValidateNotNull rejects a null path during parameter binding, but an empty
                // string passes binding and reaches this call. An unsupplied string property is
                // null, and the current Win32 path is given as the fallback.
                pluginAssistant.Win32.Path = GetParameterValueOrDefault("Win32Path", Win32Path, pluginAssistant.Win32.Path);
                // The MacOS group is reached through the same local reference as the other groups,
                // so both MacOS values are written to one nested object.
                pluginAssistant.MacOS.Path = GetParameterValueOrDefault("MacOSPath", MacOSPath, pluginAssistant.MacOS.Path);
                // The version is kept as a plain string with no format check here; the help
                // example shows a value such as 10.6.
                pluginAssistant.MacOS.MinimumSupportedVersion = GetParameterValueOrDefault("MacOSMinimumSupportedVersion", MacOSMinimumSupportedVersion, pluginAssistant.MacOS.MinimumSupportedVersion);
                // The type argument is written out for the enum; an unset enum property holds its
                // zero value, so the parameter name again tells the helper whether a value was
                // given.
                pluginAssistant.Html5.Enabled = GetParameterValueOrDefault<Html5ClientMode>("Html5Enabled", Html5Enabled, pluginAssistant.Html5.Enabled);
                // Platforms is one string, semicolon-separated in the help example output; it is
                // stored as given, without parsing.
                pluginAssistant.Html5.Platforms = GetParameterValueOrDefault("Html5Platforms", Html5Platforms, pluginAssistant.Html5.Platforms);
                pluginAssistant.Html5.Preferences = GetParameterValueOrDefault("Html5Preferences", Html5Preferences, pluginAssistant.Html5.Preferences);
                // Another bool setting, so it relies on the same name check as the settings above
                // it.
                pluginAssistant.Html5.SingleTabLaunch = GetParameterValueOrDefault("Html5SingleTabLaunch", Html5SingleTabLaunch, pluginAssistant.Html5.SingleTabLaunch);
                // Like the other string settings, null is refused during binding while an empty
                // string would be stored.
                pluginAssistant.Html5.ChromeAppOrigins = GetParameterValueOrDefault("Html5ChromeAppOrigins", Html5ChromeAppOrigins, pluginAssistant.Html5.ChromeAppOrigins);
                pluginAssistant.Html5.ChromeAppPreferences = GetParameterValueOrDefault("Html5ChromeAppPreferences", Html5ChromeAppPreferences, pluginAssistant.Html5.ChromeAppPreferences);
                // The three ProtocolHandler settings are handled independently: setting Enabled
                // does not alter Platforms or SkipDoubleHopCheckWhenDisabled.
                pluginAssistant.ProtocolHandler.Enabled = GetParameterValueOrDefault("ProtocolHandlerEnabled", ProtocolHandlerEnabled, pluginAssistant.ProtocolHandler.Enabled);
                pluginAssistant.ProtocolHandler.Platforms = GetParameterValueOrDefault("ProtocolHandlerPlatforms", ProtocolHandlerPlatforms, pluginAssistant.ProtocolHandler.Platforms);
                // The last property assignment; every value must be in place before the Html5 step
                // and Save below.
                pluginAssistant.ProtocolHandler.SkipDoubleHopCheckWhenDisabled = GetParameterValueOrDefault("ProtocolHandlerSkipDoubleHopCheckWhenDisabled", ProtocolHandlerSkipDoubleHopCheckWhenDisabled, pluginAssistant.ProtocolHandler.SkipDoubleHopCheckWhenDisabled);

                // The check is on presence, not on change, so supplying -Html5Enabled with the
                // value already stored still runs the IIS step. Leaving the parameter out skips it
                // even if other Html5 settings changed.
                if (ParameterIsPresent("Html5Enabled"))
                {
                    // User wants to enable/disable HTML5 Receiver support - must also configure the IIS virtual directory.
                    var webReceiverManagement = new WebReceiverManagement(FrameworkManagement);
                    // This call comes after the assignments and before Save. If it throws, Save is
                    // never reached and the catch reports the error.
                    webReceiverManagement.SetHtml5ClientConfiguration(WebReceiverService, IisUtilities);
                }

                // Save the new configuration.
                WebReceiverService.Save();
            }
            catch (Exception be)
            {
                // This catch also receives failures from the IIS step and from Save, not only from
                // reading the settings.
                LogException(be, 1, 2855, false);
                // The message is formatted in full beforehand with the cmdlet name and exception
                // text, so no further format arguments are supplied.
                TraceLine(string.Format("{0}::ProcessRecord Exception {1}", base.CmdletName, be), new object[0]);

                // All failures, including a failed save, are reported with the ObjectNotFound
                // category. The exception's type name is the identifier and no target object is
                // attached.
                WriteError(new System.Management.Automation.ErrorRecord(be, be.GetType().FullName, System.Management.Automation.ErrorCategory.ObjectNotFound, null));
            } // end catch
        } // end method
    } // end SetWebReceiverPluginAssistant

    #endregion
} // end Obrotro.StoreFront.WebReceiver.Cmdlets namespace
