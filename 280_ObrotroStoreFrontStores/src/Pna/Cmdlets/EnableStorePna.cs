/*
 * Turns on PNA for a store and applies its PNA options in one pass. It first checks that password
 * change is only requested together with the Prompt logon method, then asks for confirmation. It
 * adds PNA to the store through StoreServiceInstaller and may add PNA authentication. It then
 * writes the password-change option and the logon method through PnaManagement. With
 * -DefaultPnaService it also makes sure the site has the redirect service and marks this store as
 * the default PNA store.
 */
namespace Obrotro.StoreFront.Stores.Pna.Cmdlets
{
    using System;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;
    using Obrotro.StoreFront.Stores.Properties;
    using Resources = Obrotro.StoreFront.Stores.Properties.Resources;

    [CmdletDescription("Enable PNA (XenApp Services) for a Store", "Enable PNA (XenApp Services) for a Store so it can be accessed clients using the PNA protocol.")]
    [CmdletExample(ExampleName = "Enable PNA for the only Store", ExampleCommand="$storeService = Get-STFStoreService\r\nEnable-STFStorePna $storeService -AllowUserPasswordChange -DefaultPnaService", ExampleRemarks="Enable PNA on the only Store, allow users to change password and make it the deafult PNA site.")]
    [CmdletRelatedCmdlets(typeof(DisableStorePna), typeof(ClearDefaultPnaStore))]
    [Cmdlet(VerbsLifecycle.Enable, "STFStorePna", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium)]
    public class EnableStorePna : SDKInstallCmdletBase
    {
        private const string Noun = "StorePna";

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the EnableStorePna class
        /// </summary>
        public EnableStorePna()
        {
            // Default logon method is set to password
            this.LogonMethod = LogonMethod.Prompt;
        }
        #endregion

        /// <summary>
        /// Gets or sets a value indicating whether the Store to enable PNA
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "A Store to be configured to support PNA")]
        [ValidateNotNull]
        public StoreService StoreService 
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating if users should be allowed to change their password
        /// </summary>
        [Parameter(Position = 1, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Allow the PNA clients to change password")]
        public SwitchParameter AllowUserPasswordChange { get; set; }

        /// <summary>
        /// Gets or sets the method used by the Store for PNA authentication.
        /// </summary>
        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The PNA logon method. A Store supports only one method at a time")]
        public LogonMethod LogonMethod { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if this Store service should be the default PNA site.
        /// </summary>
        [Parameter(Position = 3, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Configure the Store to be the default PNA site hosted at http://example.storefront.com/Obrotro/Store/PNAgent/config.xml")]
        public SwitchParameter DefaultPnaService { get; set; }

        /// <summary>
        /// Processes the record.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // The check runs on the bound values before ShouldProcess, so an invalid
                // combination fails without a prompt and changes nothing. The constructor sets
                // Prompt, so -AllowUserPasswordChange alone passes. Adding -LogonMethod with any
                // other value throws here, and the catch below reports it as an error.
                if (AllowUserPasswordChange && this.LogonMethod != LogonMethod.Prompt)
                {
                    throw new ArgumentException("AllowUserPasswordChange is only compatible with LogonMethod Prompt authentication");
                }

                // With -WhatIf or a declined prompt, nothing below runs, not even the completion
                // trace.
                if (!this.ShouldProcess(this.StoreService.VirtualPath)) return;

                PnaManagement pnaManagement = new PnaManagement(this.FrameworkManagement);
                StoreServiceInstaller storeServiceInstaller = new StoreServiceInstaller(this.FrameworkManagement, this.CertificateManagement, this.SecurityGroupManagement, IisUtilities);

                // Every later step works on the same StoreService. If this call throws, control
                // jumps to the catch, and no option is written.
                storeServiceInstaller.AddPnaToStore(this.StoreService);

                if (AllowUserPasswordChange)
                {
                    // Only done when password change is allowed. Without the switch no PNA
                    // authentication is added, but the option below is still written, as false.
                    storeServiceInstaller.AddPnaAuthentication(this.StoreService);
                }

                // Both settings are written on every run. Rerunning without
                // -AllowUserPasswordChange turns password change off again, and leaving out
                // -LogonMethod sets it back to Prompt.
                pnaManagement.UpdatePnaPasswordChangeOption(StoreService, AllowUserPasswordChange);
                pnaManagement.UpdatePnaLogonMethod(StoreService, LogonMethod);

                if (DefaultPnaService)
                {
                    PnaRedirectInstaller pnaRedirectInstaller = new PnaRedirectInstaller(this.FrameworkManagement, IisUtilities);
                    // The return value is ignored. When the site already has a redirect service,
                    // AddPnaRedirectService returns null without changes, so a rerun still makes
                    // this store the default below.
                    pnaRedirectInstaller.AddPnaRedirectService(this.StoreService.SiteId);
                    pnaManagement.UpdateDefaultPnaStore(this.StoreService);
                }

                TraceLine(string.Format("{0}::ProcessRecord Completed", CmdletName));
            }
            catch (Exception exception)
            {
                LogException(exception, 6, 2854, false);

                TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, exception));
                WriteError(new ErrorRecord(new Exception(string.Format(Resources.EnablePnaError, exception.Message), exception), exception.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
