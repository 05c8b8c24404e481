/*
 * PowerShell cmdlets that create, list, add, replace and remove client plug-ins in a WebReceiver
 * service's client settings. The New cmdlet only builds a ClientPlugin from its parameters and
 * writes it to the pipeline, ready to be passed to the Add, Set or Remove cmdlets. Those three
 * change the service's Plugins collection and then call Save on the service, while the Get cmdlet
 * writes each configured plug-in out and saves nothing. Services arrive from the pipeline, so each
 * ProcessRecord runs once per service. Every cmdlet catches any exception, logs it and writes it
 * as a non-terminating error instead of stopping the pipeline.
 */
namespace Obrotro.StoreFront.WebReceiver.ClientPlugins.Cmdlets
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Logging.CmdletLogging;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.Model.ReceiverForWeb;
    using Obrotro.StoreFront.PowerShellHelp;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;

    /// <summary>
    /// Creates a new client plug-in and adds it to the specifed WebReceiver
    /// </summary>
    [CmdletDescriptionAttribute("Add a WebReceiver client plug-in", "Add WebReceiver script and branding customizations.")]
    [CmdletExampleAttribute(
        ExampleName = "Add a client plugin",
        ExampleCommand = "$webReceiver = Get-STFWebReceiverService\r\n$plugin = New-STFWebReceiverClientPlugin -Name \"NetScaler\" `\r\n-Source \"/plugins/netscalar/script1.js\" `\r\n-Scripts @(\"/plugins/netscalar/script2.js\", \"/plugins/netscalar/script1.js\") `\r\n-Styles @(\"/plugins/netscalar/script2.css\",\"/plugins/netscalar/script1.css\") `\r\n-Parameters @{\"param1\" = \"value1\";\"param2\" = \"value2\"}\r\nAdd-STFWebReceiverClientPlugin -WebReceiverService $webReceiver -ClientPlugin $plugin",
        ExampleRemarks = "Creates and adds a client plug-in to the only WebReceiver service.")]
    [CmdletRelatedCmdletsAttribute(typeof(ClearWebReceiverClientPlugin), typeof(GetWebReceiverClientPlugin), typeof(NewWebReceiverClientPlugin), typeof(RemoveWebReceiverClientPlugin))]
    [Cmdlet(VerbsCommon.Add, "STFWebReceiverClientPlugin", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    public class AddWebReceiverClientPlugin : SDKCmdletBase
    {
        /// <summary>
        /// Matches the noun in this class's Cmdlet attribute.
        /// </summary>
        private const string Noun = "WebReceiverClientPlugin";

        /// <summary>
        /// Gets or sets the WebReceiver to add the plugin to
        /// </summary>
        [Parameter(Position = 1,
                   Mandatory = true, ValueFromPipeline = true,
                   HelpMessage = "WebReceiver to which the plugin is to be added")]
        [ValidateNotNull]
        public WebReceiverService WebReceiverService { get; set; }

        /// <summary>
        /// Gets or sets the plugins which are to be added to the WebReceiver
        /// </summary>
        [Parameter(Position = 2,
                   Mandatory = true, ValueFromPipeline = false,
                   HelpMessage = "The client plug-in to add")]
        [ValidateNotNullOrEmpty]
        public ClientPlugin[] ClientPlugin { get; set; }

        /// <summary>
        /// Processes the WebReceiver service.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // Traces the cmdlet name and the service's string form on entry.
                TraceLine(string.Format("{0}::ProcessRecord: {1}", CmdletName, WebReceiverService));
                
                // Appends the given plug-ins after the existing ones with no name check, so adding
                // a plug-in whose name is already configured leaves two entries with that name.
                WebReceiverService.WebReceiver.ClientSettings.Plugins.AddRange(ClientPlugin);
                // Saved only once the append has succeeded.
                WebReceiverService.Save();

                // Only reached when the append and the save both succeeded; the error path below
                // skips this trace.
                TraceLine(string.Format("{0}::ProcessRecord Completed", CmdletName));
            }
            catch (Exception exception)
            {
                // Logged without the category arguments that the featured app group cmdlets pass,
                // then reported as a non-terminating error.
                LogException(exception);
                WriteError(new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }

    /// <summary>
    /// Creates a new client plug-in with the specified parameters
    /// </summary>
    [CmdletDescriptionAttribute("Create a WebReceiver client plug-in", "Create WebReceiver script and branding customizations.")]
    [CmdletExampleAttribute(
        ExampleName = "Create a new client plugin",
        ExampleCommand = "$plugin = New-STFWebReceiverClientPlugin -Name \"NetScaler\" `\r\n- Source \"/plugins/netscalar/script1.js\" `\r\n-Scripts @(\"/ plugins/netscalar/script2.js\", \"/ plugins/netscalar/script1.js\") `\r\n-Styles @(\"/ plugins/netscalar/script2.css\", \"/ plugins/netscalar/script1.css\") `\r\n-Parameters @{\"param1\" = \"value1\";\"param2\" = \"value2\"}",
        ExampleRemarks = "Creates a new client plug-in for assignment to a WebReceiver.")]
    [CmdletRelatedCmdletsAttribute(typeof(AddWebReceiverClientPlugin), typeof(SetWebReceiverClientPlugin), typeof(ClearWebReceiverClientPlugin), typeof(RemoveWebReceiverClientPlugin))]
    [Cmdlet(VerbsCommon.New, "STFWebReceiverClientPlugin", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    [OutputType(typeof(ClientPlugin))]
    public class NewWebReceiverClientPlugin : SDKCmdletBase
    {
        /// <summary>
        /// Matches the noun in this class's Cmdlet attribute.
        /// </summary>
        private const string Noun = "WebReceiverClientPlugin";

        /// <summary>
        /// Gets or sets the name of plug-in
        /// </summary>
        [Parameter(Position = 1,
                   Mandatory = true, ValueFromPipeline = true,
                   HelpMessage = "Name of plug-in. This should be unique across all the plug-ins")]
        [ValidateNotNull]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the script to be executed as part of the plug-in
        /// </summary>
        [Parameter(Position = 2,
                   Mandatory = false, ValueFromPipeline = false,
                   HelpMessage = "The script source location associated with the plug-in")]
        [ValidateNotNull]
        public string Source { get; set; }

        /// <summary>
        /// Gets or sets the scripts to be included as part of the plug-in
        /// </summary>
        [Parameter(Position = 3,
                   Mandatory = false, ValueFromPipeline = false,
                   HelpMessage = "List of script locations")]
        [ValidateNotNull]
        public string[] Scripts { get; set; }

        /// <summary>
        /// Gets or sets the list of style sheets to associate with the plug-in
        /// </summary>
        [Parameter(Position = 4,
                   Mandatory = false, ValueFromPipeline = false,
                   HelpMessage = "List of style locations")]
        [ValidateNotNull]
        public string[] Styles { get; set; }

        /// <summary>
        /// Gets or sets the parameters for the plug-in
        /// </summary>
        [Parameter(Position = 5,
                   Mandatory = false, ValueFromPipeline = false,
                   HelpMessage = "This is a list of name value pair for passing parameter to the source script")]
        [ValidateNotNull]
        public Hashtable Parameters { get; set; }

        /// <summary>
        /// Creates the client plug-in and writes it to the pipeline.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // Name is mandatory, so the plug-in always starts with the given name, and the
                // optional parts below are filled in only when supplied. Because Name can come
                // from the pipeline, one plug-in is built and written for each piped name.
                var receiverClientPlugin = new ClientPlugin(Name);
                // Optional parameters that were not passed stay null, because ValidateNotNull only
                // rejects an explicit null; each block below is therefore guarded.
                if (Parameters != null)
                {
                    // Each Hashtable entry becomes one ClientParameter: @{"param1" = "value1"}
                    // yields Name "param1" and Value "value1". The order follows the Hashtable's
                    // enumeration, not the order typed. A null value in the table makes ToString
                    // throw, which is caught below, and no plug-in is written.
                    foreach (var key in Parameters.Keys)
                    {
                        // Both key and value are stored as their string forms, so a numeric key 1
                        // becomes "1".
                        receiverClientPlugin.Parameters.Add(new ClientParameter
                                                            {
                                                                Name = key.ToString(), 
                                                                Value = Parameters[key].ToString()
                                                            });
                    }
                }

                if (Styles != null)
                {
                    // Each style path becomes one ClientStyle, kept in the order given: @("b.css",
                    // "a.css") adds b.css, then a.css.
                    receiverClientPlugin.Styles.AddRange(Styles.Select( sty => new ClientStyle {Source = sty}));
                }

                if (Scripts != null)
                {
                    // Scripts are wrapped the same way, one ClientScript per path, in input order.
                    receiverClientPlugin.Scripts.AddRange(Scripts.Select(script => new ClientScript {Source = script}));
                }

                // When Source is omitted, the plug-in keeps whatever Source its constructor set.
                if (Source != null)
                {
                    receiverClientPlugin.Source = Source;
                }

                // The plug-in is only written to the pipeline and is not added to any service;
                // pass it to the Add or Set cmdlet to store it.
                WriteObject(receiverClientPlugin);
            }
            catch (Exception exception)
            {
                // Any failure while building means no plug-in is written for this input; the error
                // is logged and reported without stopping later pipeline input.
                LogException(exception);
                WriteError(new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }

    /// <summary>
    /// Deletes client plug-ins from the specified WebReceiver
    /// </summary>
    [CmdletDescriptionAttribute("Remove a WebReceiver client plug-in", "Remove WebReceiver script and branding customizations.")]
    [CmdletExampleAttribute(
        ExampleName = "Remove a client plugin",
        ExampleCommand = "$webReceiver = Get-STFWebReceiverService\r\n$plugin = Get-STFWebReceiverClientPlugin -WebReceiverService $webReceiver | Where-Object { $_.Name -eq \"NetScaler\" }\r\nRemove-STFWebReceiverClientPlugin -WebReceiverService $webReceiver",
        ExampleRemarks = "Removes the NetScaler client plug-in from $webReceiver.")]
    [CmdletRelatedCmdletsAttribute(typeof(AddWebReceiverClientPlugin), typeof(GetWebReceiverClientPlugin), typeof(NewWebReceiverClientPlugin), typeof(ClearWebReceiverClientPlugin))]
    [Cmdlet(VerbsCommon.Remove, "STFWebReceiverClientPlugin", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    public class RemoveWebReceiverClientPlugin : SDKCmdletBase
    {
        private const string Noun = "WebReceiverClientPlugin";

        /// <summary>
        /// Gets or sets the WebReceiver to remove the plugin from
        /// </summary>
        [Parameter(Position = 1,
                   Mandatory = true, ValueFromPipeline = true,
                   HelpMessage = "WebReceiver from which the client plug-in will be removed")]
        [ValidateNotNull]
        public WebReceiverService WebReceiverService { get; set; }

        /// <summary>
        /// Gets or sets the plugins which are to be removed from the WebReceiver
        /// </summary>
        [Parameter(Position = 2,
                   Mandatory = true, ValueFromPipeline = false,
                   HelpMessage = "The ClientPlugin to remove")]
        [ValidateNotNullOrEmpty]
        public ClientPlugin[] ClientPlugin { get; set; }

        /// <summary>
        /// Processes the WebReceiver service.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                TraceLine(string.Format("{0}::ProcessRecord: {1}", CmdletName, WebReceiverService));

                // Names are lowered with the invariant culture so that matching ignores case:
                // removing "NetScaler" also removes a configured "netscaler". Only the names of
                // the input plug-ins are used, not their other settings. The query is lazy, so it
                // runs again for each configured plug-in that RemoveAll tests.
                var namesToRemove = ClientPlugin.Select(plugin => plugin.Name.ToLowerInvariant());
                // Every configured plug-in whose name matches any input name is removed,
                // duplicates included. Input names with no match are ignored without error.
                WebReceiverService.WebReceiver.ClientSettings.Plugins.RemoveAll(plugin => namesToRemove.Contains(plugin.Name.ToLowerInvariant()));
                // Saves even when nothing matched.
                WebReceiverService.Save();

                TraceLine(string.Format("{0}::ProcessRecord Completed", CmdletName));
            }
            catch (Exception exception)
            {
                // If Save failed, the in-memory removals above are not undone; the error is still
                // only non-terminating.
                LogException(exception);
                WriteError(new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }

    /// <summary>
    /// Set the client plug-ins on a WebReceiver
    /// </summary>
    [CmdletDescriptionAttribute("Sets the plug-ins definitions configured within the WebReceiver", "The cmdlet sets the plug-ins definitions as configured within the specified WebReceiver.")]
    [CmdletExampleAttribute(
        ExampleName = "Set the WebReceiver ClientPlugins",
        ExampleCommand = "$webReceiver = Get-STFWebReceiverService\r\n$plugin = New-STFWebReceiverClientPlugin -Name \"NetScaler\" `\r\n- Source \"/plugins/netscalar/script1.js\" `\r\n-Scripts @(\"/plugins/netscalar/script2.js\",\"/plugins/netscalar/script1.js\") `\r\n-Styles @(\"/plugins/netscalar/script2.css\",\"/plugins/netscalar/script1.css\") `\r\n-Parameters @{\"param1\" = \"value1\";\"param2\" = \"value2\"}\r\nSet-STFWebReceiverClientPlugins -WebReceiverService $webReceiver -ClientPlugin $plugin",
        ExampleRemarks = "Gets the configured WebReceiver and sets the NetScaler Client plug-in.")]
    [CmdletRelatedCmdletsAttribute(typeof(NewWebReceiverClientPlugin), typeof(ClearWebReceiverClientPlugin), typeof(AddWebReceiverClientPlugin), typeof(GetWebReceiverClientPlugin))]
    [Cmdlet(VerbsCommon.Set, "STFWebReceiverClientPlugin", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    public class SetWebReceiverClientPlugin : SDKCmdletBase
    {
        private const string Noun = "WebReceiverClientPlugin";

        /// <summary>
        /// Gets or sets the WebReceiver to set default client plugins on
        /// </summary>
        [Parameter(Position = 1,
                   Mandatory = true, ValueFromPipeline = true,
                   HelpMessage = "WebReceiver service to set the client plug-ins on")]
        [ValidateNotNull]
        public WebReceiverService WebReceiverService { get; set; }

        /// <summary>
        /// Gets or sets the client plugins to set
        /// </summary>
        [Parameter(Position = 2,
                   Mandatory = true, ValueFromPipeline = false,
                   HelpMessage = "The client plug-ins to set")]
        [ValidateNotNullOrEmpty]
        public ClientPlugin[] ClientPlugin { get; set; }

        /// <summary>
        /// Processes the WebReceiver service.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                TraceLine(string.Format("{0}::ProcessRecord: {1}", CmdletName, WebReceiverService));

                // Clearing before appending makes this a full replace: with plug-ins A and B
                // configured and input C, only C remains. If AddRange throws, the Save below is
                // skipped, but the cleared collection is not restored.
                WebReceiverService.WebReceiver.ClientSettings.Plugins.Clear();
                WebReceiverService.WebReceiver.ClientSettings.Plugins.AddRange(ClientPlugin);

                // Reached only after both collection steps succeed.
                WebReceiverService.Save();

                TraceLine(string.Format("{0}::ProcessRecord Completed", CmdletName));
            }
            catch (Exception exception)
            {
                LogException(exception);
                WriteError(new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }

    /// <summary>
    /// Retrieves client plug-ins from the WebReceiver service
    /// </summary>
    [CmdletDescriptionAttribute("Gets the plug-in definitions configured within the WebReceiver service", "Gets the Client plug-in definitions configured within the WebReceiver service")]
    [CmdletExampleAttribute(
        ExampleName = "Get the WebReceiver plugins",
        ExampleCommand = "$webReceiver = Get-STFWebReceiverService\r\nGet-STFWebReceiverClientPlugin -WebReceiverService $webReceiver",
        ExampleRemarks = "Get the client plug-ins configured for the only WebReceiver service.",
        ExampleOutput = "\r\nName       : NetScaler\r\nSource     : /plugins/netscalar/script1.js\r\nScripts    : {Obrotro.StoreFront.Model.ReceiverForWeb.ClientScript, Obrotro.StoreFront.Model.ReceiverForWeb.ClientScript}\r\nStyles     : {Obrotro.StoreFront.Model.ReceiverForWeb.ClientStyle, Obrotro.StoreFront.Model.ReceiverForWeb.ClientStyle}\r\nParameters : {param1, param2}")]
    [CmdletRelatedCmdletsAttribute(typeof(NewWebReceiverClientPlugin), typeof(AddWebReceiverClientPlugin), typeof(ClearWebReceiverClientPlugin), typeof(RemoveWebReceiverClientPlugin))]
    [Cmdlet(VerbsCommon.Get, "STFWebReceiverClientPlugin", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    [OutputType(typeof(ClientPlugin))]
    public class GetWebReceiverClientPlugin : SDKCmdletBase
    {
        private const string Noun = "WebReceiverClientPlugin";

        /// <summary>
        /// Gets or sets the WebReceiver from which the plug-ins should be retrieved.
        /// </summary>
        [Parameter(Position = 1,
                   Mandatory = true, ValueFromPipeline = true,
                   HelpMessage = "WebReceiver to get the plug-ins from")]
        [ValidateNotNull]
        public WebReceiverService WebReceiverService { get; set; }

        /// <summary>
        /// Processes the WebReceiver service.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // The Get cmdlet changes nothing, so it has no Save step.
                TraceLine(string.Format("{0}::ProcessRecord: {1}", CmdletName, WebReceiverService));
                // Writes each plug-in as a separate pipeline object in collection order. With no
                // plug-ins configured, nothing is written and no error is raised.
                WebReceiverService.WebReceiver.ClientSettings.Plugins.ForEach(WriteObject);
                TraceLine(string.Format("{0}::ProcessRecord Completed", CmdletName));
            }
            catch (Exception exception)
            {
                LogException(exception);
                // A failure part way through the loop leaves the plug-ins already written in the
                // pipeline and reports the rest as one non-terminating error.
                WriteError(new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
