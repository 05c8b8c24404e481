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
    [CmdletDescription("Set the WebReceiver User Interface options", "Set the WebReceiver User Interface client options.")]
    [CmdletExample(ExampleName = "Set WebReceiver multi-click timeout and desktop auto launch User Interface options", ExampleCommand = @"$receiver = Get-STFWebReceiverService
Set-STFWebReceiverUserInterface -WebReceiverService $receiver -AutoLaunchDesktop $false -MultiClickTimeout 10", ExampleRemarks = "Set WebReceiver multi-click timeout to 10 seconds and disable desktop auto launch in the User Interface options.")]
    [System.Management.Automation.Cmdlet("Set", "STF" + Noun, SupportsShouldProcess = true, ConfirmImpact = System.Management.Automation.ConfirmImpact.Medium)]
    [CmdletRelatedCmdlets(typeof(GetWebReceiverUserInterface))]
    public class SetWebReceiverUserInterface : SDKInstallCmdletBase
    {
        /// <summary>
        /// The "STF" prefix is added in the Cmdlet attribute, giving
        /// Set-STFWebReceiverUserInterface.
        /// </summary>
        private const string Noun = "WebReceiverUserInterface";

        /// <summary>
        /// The WebReceiver service.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The WebReceiver service.")]
        [System.Management.Automation.Alias("InputObject")]
        [System.Management.Automation.ValidateNotNull]
        public Obrotro.StoreFront.Model.ReceiverForWeb.WebReceiverService WebReceiverService { get; set; }

        /// <summary>
        /// Whether to auto-launch desktop at login if there is only one desktop available for the user.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 2, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Whether to auto-launch desktop at login if there is only one desktop available for the user.")]
        public bool AutoLaunchDesktop { get; set; }

        /// <summary>
        /// The time period for which the spinner control is displayed, after the user clicks on the App/Desktop icon within Receiver for Web.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 3, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The time period for which the spinner control is displayed, after the user clicks on the App/Desktop icon within Receiver for Web.")]
        public int MultiClickTimeout { get; set; }

        /// <summary>
        /// Allows the user to turn off folder view when in a locked-down store or unauthenticated store.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 4, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Allows the user to turn off folder view when in a locked-down store or unauthenticated store.")]
        public bool EnableAppsFolderView { get; set; }

        /// <summary>
        /// Whether to show the apps view tab.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 5, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Whether to show the apps view tab.")]
        public bool ShowAppsView { get; set; }

        /// <summary>
        /// Whether to show the desktops tab.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 6, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Whether to show the desktops tab.")]
        public bool ShowDesktopsView { get; set; }

        /// <summary>
        /// The view to show after logon.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 7, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The view to show after logon.")]
        public DefaultUIView DefaultView { get; set; }

        /// <summary>
        /// Whether to enable workspace control.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 8, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Whether to enable workspace control.")]
        public bool WorkspaceControlEnabled { get; set; }

        /// <summary>
        /// Whether to perform auto-reconnect at login.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 9, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Whether to perform auto-reconnect at login.")]
        public bool WorkspaceControlAutoReconnectAtLogon { get; set; }

        /// <summary>
        /// Whether to disconnect or terminate HDX sessions when actively logging off Receiver for Web.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 10, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Whether to disconnect or terminate HDX sessions when actively logging off Receiver for Web.")]
        public LogoffAction WorkspaceControlLogoffAction { get; set; }

        /// <summary>
        /// Whether to show the reconnect button/link.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 11, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Whether to show the reconnect button/link.")]
        public bool WorkspaceControlShowReconnectButton { get; set; }

        /// <summary>
        /// Whether to show the disconnect button/link.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 12, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Whether to show the disconnect button/link.")]
        public bool WorkspaceControlShowDisconnectButton { get; set; }

        /// <summary>
        /// Enable the Receiver Configuration .CR download file.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 13, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Enable the Receiver Configuration .CR download file.")]
        public bool ReceiverConfigurationEnabled { get; set; }

        /// <summary>
        /// Enable App Shortcuts.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 14, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Enable App Shortcuts.")]
        public bool AppShortcutsEnabled { get; set; }

        /// <summary>
        /// Enable App Shortcuts to support session reconnect.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 15, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Enable App Shortcuts to support session reconnect.")]
        public bool AppShortcutsAllowSessionReconnect { get; set; }

        /// <summary>
        /// Collapse the category view so that only the immediate contents of the selected category/sub-catagory are displayed.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 16, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Collapse the category view so that only the immediate contents of the selected category/sub-catagory are displayed.")]
        public bool CategoryViewCollapsed { get; set; }

        /// <summary>
        /// Move uncategorized apps into a folder named 'Uncategorized' when the category view is collapsed.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 17, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Move uncategorized apps into a folder named 'Uncategorized' when the category view is collapsed.")]
        public bool MoveAppToUncategorized { get; set; }

        /// <summary>
        /// The actions take place in ProcessRecord method. Main execution phase.
        /// </summary>
        protected override void ProcessRecord()
        {
            // A refusal at ShouldProcess inside this block returns before any property changes.
            try
            {
                // Execute ShouldProcess once to check if -WhatIf, -Confirm parameters are passed.
                if (!ShouldProcess(base.CmdletName)) { return; }

                // Get the parameters to be configured from the user or load defaults.
                var userInterface = WebReceiverService.WebReceiver.ClientSettings.UserInterface;
                // Only parameters the caller passed are applied; each omitted one keeps its stored
                // value rather than falling back to false, zero or the enum default.
                userInterface.AutoLaunchDesktop = GetParameterValueOrDefault("AutoLaunchDesktop", AutoLaunchDesktop, userInterface.AutoLaunchDesktop);
                // An explicit value is applied as given, with no range check in this cmdlet; the
                // example uses 10 seconds.
                userInterface.MultiClickTimeout = GetParameterValueOrDefault("MultiClickTimeout", MultiClickTimeout, userInterface.MultiClickTimeout);
                userInterface.EnableAppsFolderView = GetParameterValueOrDefault("EnableAppsFolderView", EnableAppsFolderView, userInterface.EnableAppsFolderView);
                // Both view flags can be set independently; nothing here stops both tabs being
                // hidden at once.
                userInterface.UIViews.ShowAppsView = GetParameterValueOrDefault("ShowAppsView", ShowAppsView, userInterface.UIViews.ShowAppsView);
                userInterface.UIViews.ShowDesktopsView = GetParameterValueOrDefault("ShowDesktopsView", ShowDesktopsView, userInterface.UIViews.ShowDesktopsView);
                // An omitted DefaultView keeps the stored view instead of taking the enum's
                // default member.
                userInterface.UIViews.DefaultView = GetParameterValueOrDefault("DefaultView", DefaultView, userInterface.UIViews.DefaultView);
                // The workspace control sub-settings are applied even when Enabled is false, so
                // they take effect if it is later switched on.
                userInterface.WorkspaceControl.Enabled = GetParameterValueOrDefault("WorkspaceControlEnabled", WorkspaceControlEnabled, userInterface.WorkspaceControl.Enabled);
                userInterface.WorkspaceControl.AutoReconnectAtLogon = GetParameterValueOrDefault("WorkspaceControlAutoReconnectAtLogon", WorkspaceControlAutoReconnectAtLogon, userInterface.WorkspaceControl.AutoReconnectAtLogon);
                userInterface.WorkspaceControl.ShowReconnectButton = GetParameterValueOrDefault("WorkspaceControlShowReconnectButton", WorkspaceControlShowReconnectButton, userInterface.WorkspaceControl.ShowReconnectButton);
                userInterface.WorkspaceControl.ShowDisconnectButton = GetParameterValueOrDefault("WorkspaceControlShowDisconnectButton", WorkspaceControlShowDisconnectButton, userInterface.WorkspaceControl.ShowDisconnectButton);
                // LogoffAction is an enum, so PowerShell rejects names that are not members of it
                // before this method runs.
                userInterface.WorkspaceControl.LogoffAction = GetParameterValueOrDefault("WorkspaceControlLogoffAction", WorkspaceControlLogoffAction, userInterface.WorkspaceControl.LogoffAction);
                // Only the Enabled flag of the configuration download is settable here; the
                // download URL shown by the Get cmdlet is left as stored.
                userInterface.ReceiverConfiguration.Enabled = GetParameterValueOrDefault("ReceiverConfigurationEnabled", ReceiverConfigurationEnabled, userInterface.ReceiverConfiguration.Enabled);
                // AllowSessionReconnect is stored independently of AppShortcuts.Enabled, with no
                // check tying the two together.
                userInterface.AppShortcuts.Enabled = GetParameterValueOrDefault("AppShortcutsEnabled", AppShortcutsEnabled, userInterface.AppShortcuts.Enabled);
                userInterface.AppShortcuts.AllowSessionReconnect = GetParameterValueOrDefault("AppShortcutsAllowSessionReconnect", AppShortcutsAllowSessionReconnect, userInterface.AppShortcuts.AllowSessionReconnect);
                // MoveAppToUncategorized is stored regardless of this flag, although it only
                // describes behaviour for the collapsed view.
                userInterface.CategoryViewCollapsed = GetParameterValueOrDefault("CategoryViewCollapsed", CategoryViewCollapsed, userInterface.CategoryViewCollapsed);
                userInterface.MoveAppToUncategorized = GetParameterValueOrDefault("MoveAppToUncategorized", MoveAppToUncategorized, userInterface.MoveAppToUncategorized);

                // Save the new configuration.
                WebReceiverService.Save();
            }
            catch (Exception be)
            {
                // Settings assigned before a failure remain changed in memory but are not saved.
                LogException(be, 1, 2855, false);
                TraceLine(string.Format("{0}::ProcessRecord Exception {1}", base.CmdletName, be), new object[0]);

                // Reported as a non-terminating ObjectNotFound error whatever the actual cause.
                WriteError(new System.Management.Automation.ErrorRecord(be, be.GetType().FullName, System.Management.Automation.ErrorCategory.ObjectNotFound, null));
            } // end catch
        } // end method
    } // end SetWebReceiverUserInterface

    #endregion
} // end Obrotro.StoreFront.WebReceiver.Cmdlets namespace
