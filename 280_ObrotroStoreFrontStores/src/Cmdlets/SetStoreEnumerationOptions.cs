/*
 * Updates a Store's resource enumeration settings from the cmdlet's parameters and saves them.
 * ProcessRecord runs once per piped store service. After ShouldProcess confirms, it reads the
 * store's Resources.Enumeration object and reassigns each setting through
 * GetParameterValueOrDefault, passing the parameter name, the supplied value and the current
 * setting. The keyword and type filter arrays are first flattened into semicolon-separated strings
 * by FilterArrayToString, because those settings are assigned as single strings. The store is then
 * saved, and with PassThru the store service is written to the pipeline. Any exception is logged,
 * traced and reported as a non-terminating error.
 */
using System;
using System.Management.Automation;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using StoreCmdletHelp = Obrotro.StoreFront.Stores.Properties.Resources;

namespace Obrotro.StoreFront.Stores.Cmdlets
{
    /// <summary>
    /// Set Store enumeration options
    /// </summary>
    [CmdletDescription("Set Store enumeration options", "Set the Store options used when enumerating the XenApp and RalveVan xml services.")]
    [CmdletRelatedCmdlets(typeof(GetStoreEnumerationOptions))]
    [CmdletExample(ExampleName = "Turn off enhanced enumeration options", ExampleCommand = "$storeService = Get-STFStoreService\r\nSet-STFStoreEnumerationOptions $storeService -EnhancedEnumeration $false", ExampleRemarks = "Turn off parallel enumeration of Store farms.")]
    [CmdletExample(ExampleName = "Filter by type", ExampleCommand = "$storeService = Get-STFStoreService\r\nSet-STFStoreEnumerationOptions $storeService -FilterByTypesInclude Applications", ExampleRemarks = "Filter resources to only show applications.")]
    [CmdletExample(ExampleName = "Filter by keyword (include)", ExampleCommand = "$storeService = Get-STFStoreService\r\nSet-STFStoreEnumerationOptions $storeService -FilterByKeywordsInclude @(\"AppSet1\",\"AppSet2\")", ExampleRemarks = "Only publish resources in the Store that have the keywords AppSet1 or Appset2.")]
    [CmdletExample(ExampleName = "Filter by keyword (exclude)", ExampleCommand = "$storeService = Get-STFStoreService\r\nSet-STFStoreEnumerationOptions $storeService -FilterByKeywordsExclude @(\"AppSet1\",\"AppSet2\")", ExampleRemarks = "Exclude resources from the store that have the keywords AppSet1 or Appset2")]
    [CmdletExample(ExampleName = "Filter by keyword (include and exclude)", ExampleCommand = "$storeService = Get-STFStoreService\r\nSet-STFStoreEnumerationOptions $storeService -FilterByKeywordsInclude @(\"AppSet1\",\"AppSet2\") -FilterByKeywordsExclude @(\"AppSet3\",\"AppSet4\")", ExampleRemarks = "Includes resources from the store that have the keywords AppSet1 or Appset2 and do not contain the keywords App3 or App4.  It is not possible to use the same keyword for both Exclude and Include filtering.")]
    [CmdletExample(ExampleName = "Filter by keyword (clear)", ExampleCommand = "$storeService = Get-STFStoreService\r\nSet-STFStoreEnumerationOptions $storeService -FilterByKeywordsInclude \"\" -FilterByKeywordsExclude \"\"", ExampleRemarks = "Remove configured exclude or include keywords you have already set.")]
    [Cmdlet(VerbsCommon.Set, "STF" + Noun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    public class SetStoreEnumerationOptions : SDKCmdletBase
    {
        // Combined with the Set verb and the "STF" prefix in the Cmdlet attribute, this gives the
        // command name Set-STFStoreEnumerationOptions.
        private const string Noun = "StoreEnumerationOptions";

        // Mandatory and accepted from the pipeline, also under the name InputObject, so each piped
        // store service gets its own ProcessRecord call and is edited and saved separately.
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "Store service")]
        [Alias("InputObject")]
        [ValidateNotNullOrEmpty]
        public StoreService StoreService { get; set; }

        // Value-type parameters like this read false or 0 when omitted, so ProcessRecord hands
        // GetParameterValueOrDefault the parameter name as well as the value rather than relying
        // on the value alone.
        [Parameter(Position = 1, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Enable enhanced enumeration. Enumerate multiple farms in parallel to reduce operation time")]
        public bool EnhancedEnumeration { get; set; }

        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Maximum farms enumerated in parallel")]
        public int MaximumConcurrentEnumerations { get; set; }
        
        // Several types are joined into one string before they are stored, e.g. Applications,
        // Desktops becomes "Applications;Desktops".
        [Parameter(Position = 3, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Inclusive resource filter by type (Applications, Desktops or Documents)")]
        public string[] FilterByTypesInclude { get; set; }

        // Both keyword arrays are joined with semicolons the same way as the type filter before
        // they are assigned.
        [Parameter(Position = 4, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Only include applications and desktops that match the keywords")]
        public string[] FilterByKeywordsInclude { get; set; }

        [Parameter(Position = 5, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Exclude applications and desktops that match the keywords")]
        public string[] FilterByKeywordsExclude { get; set; }

        [Parameter(Position = 6, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Request icon data (None, Full, FullAndMulti)")]
        public RequestFullIconData RequestFullIconData { get; set; }

        // When set, ProcessRecord writes the saved store service itself to the pipeline, not only
        // its enumeration options.
        [Parameter(Position = 7, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The resulting Store Enumeration options")]
        public SwitchParameter PassThru { get; set; }

        /// <summary>
        /// Code to execute for this cmdlet
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // With ConfirmImpact High, PowerShell prompts here by default and -WhatIf makes
                // this return false, so returning leaves the store unchanged and unsaved.
                if (!ShouldProcess(StoreService.ToString()))
                {
                    return;
                }

                // All edits below go to this object obtained from the store; nothing is persisted
                // until the Save call.
                var enumerationOptions = StoreService.Resources.Enumeration;
                enumerationOptions.EnhancedEnumeration = GetParameterValueOrDefault("EnhancedEnumeration", EnhancedEnumeration, enumerationOptions.EnhancedEnumeration);
                enumerationOptions.MaximumConcurrentEnumerations = GetParameterValueOrDefault("MaximumConcurrentEnumerations", MaximumConcurrentEnumerations, enumerationOptions.MaximumConcurrentEnumerations);
                // FilterArrayToString is evaluated even when the parameter was not given; it then
                // yields null, and the store's current filter is passed alongside it.
                enumerationOptions.FilterByKeywordsExclude = GetParameterValueOrDefault("FilterByKeywordsExclude", FilterArrayToString(FilterByKeywordsExclude), enumerationOptions.FilterByKeywordsExclude);
                enumerationOptions.FilterByKeywordsInclude = GetParameterValueOrDefault("FilterByKeywordsInclude", FilterArrayToString(FilterByKeywordsInclude), enumerationOptions.FilterByKeywordsInclude);
                enumerationOptions.FilterByTypesInclude = GetParameterValueOrDefault("FilterByTypesInclude", FilterArrayToString(FilterByTypesInclude), enumerationOptions.FilterByTypesInclude);
                enumerationOptions.RequestFullIconData = GetParameterValueOrDefault("RequestFullIconData", RequestFullIconData, enumerationOptions.RequestFullIconData);

                // Save comes after every assignment, so all changed settings are written in a
                // single save.
                StoreService.Save();

                if (PassThru)
                {
                    WriteObject(StoreService);
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
                TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, ex));
                // The error wraps the original exception as its inner exception and uses that
                // exception's type name as the error id, so callers can still inspect the cause.
                WriteError(new ErrorRecord(new Exception(string.Format(StoreCmdletHelp.SetStoreError), ex), ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }

        // Null stays null, so an omitted parameter is not turned into a filter string. Otherwise
        // the entries are joined with ';', e.g. @("AppSet1","AppSet2") gives "AppSet1;AppSet2".
        private static string FilterArrayToString(string[] filter)
        {
            if (filter == null)
            {
                return null;
            }
            return String.Join(";", filter);
        }
    }
}
