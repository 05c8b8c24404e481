/*
 * Updates a Store's launch settings, along with its default ICA client type and template, from the
 * cmdlet's parameters and saves them. ProcessRecord first asks for confirmation unless Force is
 * set. It then calls ValidatIcaDefaultParameters, which can prompt again and stop the run before
 * anything changes when a template name is given for a store that is, or is being made, RDP-only.
 * Each launch option is then reassigned through GetParameterValueOrDefault. If RDPOnly was passed,
 * ConfigureRDPLaunch switches the access methods and IcaLaunchDefaults between RDP and ICA before
 * the template name is applied. The store is then saved and optionally written to the pipeline;
 * failures are logged and reported as non-terminating errors.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using StoreCmdletHelp = Obrotro.StoreFront.Stores.Properties.Resources;

namespace Obrotro.StoreFront.Stores.Cmdlets
{
	[CmdletDescription("Set Store launch options", "Set the options used by a Store when launching an application or desktop on XenApp and RalveVan.")]
	[CmdletExample(ExampleName = "Set Store launch options", ExampleCommand = "$storeService = Get-STFStoreService\r\nSet-STFStoreLaunchOptions $storeService -AddressResolutionType Dns -RequestIcaClientSecureChannel DetectAnyCiphers -AllowSpecialFolderRedirection $true -AllowFontSmoothing $true", ExampleRemarks = "Set the Store to use Dns address resolution type, Ica secure channel to DetectAnyCiphers, allow folder redirection and font smoothing.")]
	[CmdletExample(ExampleName = "Set the Vda logon data provider", ExampleCommand = "$storeService = Get-STFStoreService\r\nSet-STFStoreLaunchOptions -StoreService $storeService -VdaLogonDataProvider 'FASLogonDataProvider'", ExampleRemarks = "Set the Store to use the Federated Authentication Service Vda logon data provider during launch.")]
	[CmdletRelatedCmdlets(typeof(GetStoreLaunchOptions))]
	[Cmdlet(VerbsCommon.Set, "STF" + Noun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
	public class SetStoreLaunchOptions : SDKCmdletBase
	{
		/// <summary>
		/// Combined with the Set verb and the "STF" prefix in the Cmdlet attribute, this gives the
		/// command name Set-STFStoreLaunchOptions.
		/// </summary>
		private const string Noun = "StoreLaunchOptions";

		/// <summary>
		/// Mandatory and accepted from the pipeline, also as InputObject, so each piped store
		/// service is validated, edited and saved in its own ProcessRecord call.
		/// </summary>
		[Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "Store service")]
		[Alias("InputObject")]
		[ValidateNotNullOrEmpty]
		public StoreService StoreService { get; set; }

		[Parameter(Position = 1, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Specifies the type of address to use in the .ica launch file")]
		public AddressResolutionType AddressResolutionType { get; set; }

		[Parameter(Position = 2, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Specifies TLS settings")]
		public RequestICAClientSecureChannel RequestIcaClientSecureChannel { get; set; }

		/// <summary>
		/// Each bool parameter reads false when omitted, which is why ProcessRecord passes its name
		/// to GetParameterValueOrDefault rather than the value alone.
		/// </summary>
		[Parameter(Position = 3, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Redirect special folders such as Documents, Computer and the Desktop")]
		public bool AllowSpecialFolderRedirection { get; set; }

		[Parameter(Position = 4, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Specifies whether or not font smoothing is permitted for ICA sessions")]
		public bool AllowFontSmoothing { get; set; }

		[Parameter(Position = 5, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Specifies whether or not the use of launch references is enforced")]
		public bool RequireLaunchReference { get; set; }

		[Parameter(Position = 6, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Specifies whether or not a Web Interface-generated ID must be passed in the clientname entry of an .ica launch file")]
		public bool OverrideIcaClientName { get; set; }

		[Parameter(Position = 7, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Specifies whether a logon ticket must be duplicated in a logon ticket entry or placed in a separate .ica launch file ticket entry only")]
		public bool OverlayAutoLoginCredentialsWithTicket { get; set; }

		[Parameter(Position = 8, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Specifies whether or not to ignore the address provided by the Obrotro client")]
		public bool IgnoreClientProvidedClientAddress { get; set; }

		[Parameter(Position = 9, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Specifies whether XenApp load bias should be used")]
		public bool SetNoLoadBiasFlag { get; set; }

		/// <summary>
		/// Read both for whether it was given and for its value. ProcessRecord calls
		/// ConfigureRDPLaunch only when it is present, while ValidatIcaDefaultParameters checks its
		/// value, which is false when omitted.
		/// </summary>
		[Parameter(Position = 10, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Configure the Store to only launch use the RDP protocol")]
		public bool RDPOnly { get; set; }

		/// <summary>
		/// Applied after ConfigureRDPLaunch, so it is the last write to the default template name
		/// in a run.
		/// </summary>
		[Parameter(Position = 11, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Ica template to use when launching an application or desktop")]
		public String IcaTemplateName { get; set; }

        [Parameter(Position = 12, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The Vda logon data provider to use during launch")]
        public String VdaLogonDataProvider { get; set; }

        /// <summary>
        /// Skips both the ShouldProcess confirmation in ProcessRecord and the ShouldContinue prompt
        /// in ValidatIcaDefaultParameters. Because the ShouldProcess call is short-circuited,
        /// -WhatIf also does not stop the change when Force is set.
        /// </summary>
        [Parameter(Position = 13, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Force update without confirmation")]
		public SwitchParameter Force { get; set; }

		[Parameter(Position = 14, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The resulting Store service")]
		public SwitchParameter PassThru { get; set; }

		/// <summary>
		/// Code to execute for this cmdlet
		/// </summary>
		protected override void ProcessRecord()
		{
			try
			{
				// Returning here leaves the store untouched. With ConfirmImpact High, PowerShell
				// prompts by default unless Force is given.
				if (!Force && !ShouldProcess(StoreService.ToString()))
				{
					return;
				}

				// Validate input
				if (!ValidatIcaDefaultParameters())
				{
					// A declined prompt ends this record quietly: no error is written and no
					// setting is changed.
					return;
				}

                // Edits go to the store's launch options object in memory and persist only through
                // the Save call below.
                var launchOptions = StoreService.Resources.Launch;
				launchOptions.AddressResolutionType = GetParameterValueOrDefault("AddressResolutionType", AddressResolutionType, launchOptions.AddressResolutionType);
                launchOptions.AllowSpecialFolderRedirection = GetParameterValueOrDefault("AllowSpecialFolderRedirection", AllowSpecialFolderRedirection, launchOptions.AllowSpecialFolderRedirection);
                launchOptions.AllowFontSmoothing = GetParameterValueOrDefault("AllowFontSmoothing", AllowFontSmoothing, launchOptions.AllowFontSmoothing);
                launchOptions.RequireLaunchReference = GetParameterValueOrDefault("RequireLaunchReference", RequireLaunchReference, launchOptions.RequireLaunchReference);
                launchOptions.OverrideIcaClientName = GetParameterValueOrDefault("OverrideIcaClientName", OverrideIcaClientName, launchOptions.OverrideIcaClientName);
                launchOptions.OverlayAutoLoginCredentialsWithTicket = GetParameterValueOrDefault("OverlayAutoLoginCredentialsWithTicket", OverlayAutoLoginCredentialsWithTicket, launchOptions.OverlayAutoLoginCredentialsWithTicket);
                launchOptions.IgnoreClientProvidedClientAddress = GetParameterValueOrDefault("IgnoreClientProvidedClientAddress", IgnoreClientProvidedClientAddress, launchOptions.IgnoreClientProvidedClientAddress);
                launchOptions.SetNoLoadBiasFlag = GetParameterValueOrDefault("SetNoLoadBiasFlag", SetNoLoadBiasFlag, launchOptions.SetNoLoadBiasFlag);
                launchOptions.RequestICAClientSecureChannel = GetParameterValueOrDefault("RequestICAClientSecureChannel", RequestIcaClientSecureChannel, launchOptions.RequestICAClientSecureChannel);
                launchOptions.VdaLogonDataProviderName = GetParameterValueOrDefault("VdaLogonDataProvider", VdaLogonDataProvider, launchOptions.VdaLogonDataProviderName);

                // Tests presence rather than value, so -RDPOnly $false actively switches the store
                // back to ICA, while omitting the parameter leaves the RDP/ICA mode as it is.
                if (ParameterIsPresent("RDPOnly"))
				{
					ConfigureRDPLaunch();
				}
                // Runs after ConfigureRDPLaunch, so a template name given together with -RDPOnly
                // is assigned after the "RDP" or empty template set there. When the name is
                // omitted, the template just set by ConfigureRDPLaunch is what is passed as the
                // current value.
                StoreService.IcaLaunchDefaults.TemplateName = GetParameterValueOrDefault("IcaTemplateName", IcaTemplateName, StoreService.IcaLaunchDefaults.TemplateName);

                // Saves the launch options and the IcaLaunchDefaults changes together, after every
                // assignment has been made.
                StoreService.Save();
				
				if (PassThru)
				{
					WriteObject(StoreService);
				}
			}
			catch (Exception ex)
			{
				// Logged under the launch settings and StoreFront category constants. The record
				// then ends with a non-terminating error that wraps the original exception.
				LogException(ex, CmdletConstants.LaunchSettings, CmdletConstants.StoreFrontCategory);
				TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, ex));
				WriteError(new ErrorRecord(new Exception(string.Format(StoreCmdletHelp.SetStoreError), ex), ex.GetType().FullName, ErrorCategory.NotSpecified, null));
			}
		}

		/// <summary>
		/// Switches the store between RDP-only and ICA launching by keeping three settings in step:
		/// the "rdpOnly" entry in ApplicationAccessMethods, the default client type and the default
		/// template name.
		/// </summary>
		private void ConfigureRDPLaunch()
		{
			if (RDPOnly)
			{
				// The Contains check keeps repeated -RDPOnly $true runs from adding a second
				// "rdpOnly" entry.
				if (!StoreService.Resources.ApplicationAccessMethods.Contains("rdpOnly"))
				{
					StoreService.Resources.ApplicationAccessMethods.Add("rdpOnly");
				}
				StoreService.IcaLaunchDefaults.ClientType = "rdp";
				StoreService.IcaLaunchDefaults.TemplateName = "RDP";
			}
			else
			{
				// Going back to ICA sets the client type to "ica30" and clears the template name
				// to an empty string.
				StoreService.Resources.ApplicationAccessMethods.Remove("rdpOnly");
				StoreService.IcaLaunchDefaults.ClientType = "ica30";
				StoreService.IcaLaunchDefaults.TemplateName = string.Empty;
			}
		}

		/// <summary>
		/// Returns false only when the user declines the ShouldContinue prompt. In every other
		/// case, including when Force is set or no template name is given, it returns true.
		/// </summary>
		private bool ValidatIcaDefaultParameters()
		{
			// This is also true when -RDPOnly $false is passed for a store that is currently
			// RDP-only, so the prompt can appear even though the same run switches the store back
			// to ICA.
			if (RDPOnly || StoreService.Resources.ApplicationAccessMethods.Contains("rdpOnly"))
			{
				if (ParameterIsPresent("IcaTemplateName") && !Force)
				{
					// The warning text and caption come from resources. Declining makes
					// ProcessRecord return before any option is changed.
					if (!ShouldContinue(StoreCmdletHelp.StoreIsRDPWarning, StoreCmdletHelp.StoreIsRDPCaption))
					{
						return false;
					}
				}
			}
			return true;
		}
	}
}
